-- Each distributor's reporting cut-off date (065's ReportingCutOffDateMaster lists them; 066's AddReportingCutOffDate adds them).
CREATE TABLE ReportingCutOffDate (
    DistributorId varchar(15) NOT NULL,
    CutOffDate datetime NULL,
    InsertedDate datetime NULL,
    UserId varchar(15) NULL,
    Id int IDENTITY(1,1) NOT NULL
)
