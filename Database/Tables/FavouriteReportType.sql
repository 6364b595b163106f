-- The table type of prPostFavouriteReport's @Fav: the favourite reports as the mailer's FavouriteReport.xml holds them,
-- in the order of CLImport.ImportXmlData.FavouriteReport's properties (042's ImportPostProcess hands them on so).
CREATE TYPE FavouriteReportType AS TABLE (
    Id varchar(15) NULL,
    ControlId varchar(20) NULL,
    UserId varchar(15) NULL,
    ReportTitle varchar(500) NULL,
    Criteria varchar(max) NULL,
    Format varchar(10) NULL,
    Action varchar(10) NULL,
    Frequency varchar(50) NULL,
    ExecutedOn varchar(50) NULL,
    ExecutePerUser varchar(10) NULL,
    IsCompanyDashboard varchar(10) NULL,
    SendMailAs varchar(10) NULL,
    DayFrequency varchar(50) NULL,
    SendAt varchar(10) NULL,
    TimeFrequency varchar(50) NULL,
    StartEndTime varchar(50) NULL,
    CriteriaControlValue varchar(max) NULL
)
