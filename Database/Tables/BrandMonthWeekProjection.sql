-- An executive's plan of a brand for a month (1-12) of a calendar year: the share (per cent) of the month's
-- sales in each of its four weeks, summing to 100; Date is the month's target day.
CREATE TABLE BrandMonthWeekProjection (
    UserId varchar(15) NOT NULL,
    BrandId varchar(15) NOT NULL,
    Year int NOT NULL,
    Month int NOT NULL,
    Date datetime NULL,
    Week1 int NULL,
    Week2 int NULL,
    Week3 int NULL,
    Week4 int NULL
)
