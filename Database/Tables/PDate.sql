CREATE TABLE PDate (
    Date datetime NOT NULL PRIMARY KEY,
    Month int NULL,
    FullMonthName varchar(20) NULL,
    Year int NULL,
    MonthName varchar(3) NULL,
    MonthNameOrder int NULL,
    FYear varchar(9) NULL,
    Quarter varchar(2) NULL,
    Semister varchar(4) NULL,
    MonthYear varchar(20) NULL,
    -- the day of the month, its weekday's name and the week of the year (TsmRouteLink's days of this week)
    Day int NULL,
    WeekDay varchar(10) NULL,
    Week int NULL,
    -- the month's place in the calendar year, 1-12 (the dashboards' month lists are ordered by it)
    MonthOrder int NULL
)
