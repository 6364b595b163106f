-- Each distributor's reporting cut-off date (065's ReportingCutOffDateMaster lists them; 066's AddReportingCutOffDate adds them).
CREATE TABLE ReportingCutOffDate (
    DistributorId varchar(15) NOT NULL,
    CutOffDate datetime NULL,
    InsertedDate datetime NULL
)
