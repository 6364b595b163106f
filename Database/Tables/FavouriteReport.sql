CREATE TABLE FavouriteReport (
    Id varchar(15) NOT NULL PRIMARY KEY,
    ControlId numeric(18,3) NULL,
    UserId varchar(15) NULL,
    ReportTitle varchar(500) NULL,
    Criteria varchar(max) NULL,
    Format varchar(10) NULL,
    Action int NULL,
    Frequency varchar(50) NULL,
    ExecutedOn datetime NULL,
    ExecutePerUser bit NULL,
    IsCompanyDashboard bit NULL,
    SendMailAs varchar(10) NULL,
    DayFrequency varchar(50) NULL,
    CriteriaControlValue varchar(max) NULL
)
