-- The holidays: a date and its remarks (inserted positionally as Date, Remarks).
CREATE TABLE HolidayMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Date datetime NULL,
    Remarks varchar(500) NULL
)
