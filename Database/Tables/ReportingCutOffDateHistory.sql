-- Cut-off dates replaced or deleted: ReportingCutOffDate's row (select *) and when it went (DeleteDate).
CREATE TABLE ReportingCutOffDateHistory (
    DistributorId varchar(15) NOT NULL,
    CutOffDate datetime NULL,
    UserId varchar(15) NULL,
    InsertedDate datetime NULL,
    Id int NULL,
    DeleteDate datetime NULL
)
