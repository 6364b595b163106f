-- The task engine's requests (207's HelpDesk inserts them positionally): the client and task, where it was asked
-- from, the statement with its values (MessageBox), who asked and when; PrExecuteTaskForClient hands them to the
-- engine (SubmittedFrom, SubmittedOn, Status); the engine writes ExecutedOn and Result.
CREATE TABLE TaskEngineTransactionsForClient (
    ClientId varchar(15) NULL,
    ClientAlias varchar(50) NULL,
    TaskMasterId varchar(15) NULL,
    ActivityType varchar(50) NULL,
    RequestedFrom varchar(50) NULL,
    MessageBox varchar(max) NULL,
    UserId varchar(15) NULL,
    UserName varchar(100) NULL,
    RequestedOn datetime NULL,
    SubmittedFrom varchar(50) NULL,
    SubmittedOn datetime NULL,
    Status varchar(20) NULL,
    ExecutedOn datetime NULL,
    Result varchar(max) NULL
)
