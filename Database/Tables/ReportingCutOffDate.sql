-- Each distributor's reporting cut-off date (066's AddReportingCutOffDate sets it; 065's ReportingCutOffDateMaster lists them).
-- A positional INSERT gives DistributorId, CutOffDate, UserId, InsertedDate; Id is the identity the history keeps.
CREATE TABLE ReportingCutOffDate (
    DistributorId varchar(15) NOT NULL,
    CutOffDate datetime NULL,
    UserId varchar(15) NULL,
    InsertedDate datetime NULL,
    Id int IDENTITY(1,1) NOT NULL
)
