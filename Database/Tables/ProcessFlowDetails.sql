-- The steps of an approval process, in order (SrNo 1 the proposal); StepAlias the step's name on the progress bar.
CREATE TABLE ProcessFlowDetails (
    ID int NOT NULL PRIMARY KEY,
    ProcessId int NULL,
    SrNo int NULL,
    StepAlias varchar(100) NULL
)
