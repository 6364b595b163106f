CREATE TABLE PDate (
    Date datetime NOT NULL PRIMARY KEY,
    Month int NULL,
    FullMonthName varchar(20) NULL,
    Year int NULL,
    MonthYear varchar(20) NULL
)
