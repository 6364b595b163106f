-- A field executive's monthly journey plan, one header a month (MonthYear: the month's first day).
CREATE TABLE MJPMaster (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExecutiveID varchar(15) NULL,
    MonthYear datetime NULL,
    CreatedByID varchar(15) NULL,
    CreatedDateTime datetime NULL,
    EditedByID varchar(15) NULL,
    EditedDateTime datetime NULL,
    IsActive bit NULL
)
