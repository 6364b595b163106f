-- The rows of CustomerDivisionSalesman as they were before a change (SELECT *, GETDATE()), with the time they were logged.
CREATE TABLE CustomerDivisionSalesman_Log (
    CustomerId varchar(15) NOT NULL,
    DivisionId varchar(15) NULL,
    UserId varchar(15) NULL,
    Salesman varchar(100) NULL,
    ParentIdList varchar(1000) NULL,
    FromDate datetime NULL,
    LogDate datetime NULL
)
