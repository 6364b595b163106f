-- An approval process (such as the asset approval).
CREATE TABLE ProcessFlowMaster (
    ID int NOT NULL PRIMARY KEY,
    ProcessName varchar(100) NULL
)
