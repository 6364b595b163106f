CREATE TABLE PostFavouriteReportMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    cdate datetime NULL,
    script varchar(max) NULL,
    format varchar(10) NULL,
    Executed bit NULL,
    ExecutedOn datetime NULL,
    Outputfilename varchar(500) NULL,
    mailto varchar(max) NULL,
    copyfileto varchar(500) NULL,
    SendMailAs varchar(10) NULL,
    ControlId numeric(18,3) NULL
)
