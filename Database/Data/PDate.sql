-- The calendar: every day from 2015 to 2035, with its month (the portal's month and year lists read these) and its
-- place in the financial year, which starts in the month that the FIRSTMONTH setting names (4): the year
-- ('2024-2025'), the month's order in it, its quarter (Q1-Q4) and half (Sem1, Sem2).
DECLARE @d datetime, @FirstMonth int, @m int
SET @d = '20150101'
SET @FirstMonth = 4
WHILE @d < '20360101'
BEGIN
    SET @m = (MONTH(@d) - @FirstMonth + 12) % 12
    INSERT INTO PDate (Date, Month, FullMonthName, Year, MonthName, MonthNameOrder, FYear, Quarter, Semister)
    VALUES (@d, MONTH(@d), DATENAME(month, @d), YEAR(@d), LEFT(DATENAME(month, @d), 3), @m + 1,
            CAST(YEAR(DATEADD(month, -@m, @d)) AS varchar(4)) + '-' + CAST(YEAR(DATEADD(month, -@m, @d)) + 1 AS varchar(4)),
            'Q' + CAST(@m / 3 + 1 AS varchar(1)), 'Sem' + CAST(@m / 6 + 1 AS varchar(1)))
    SET @d = DATEADD(day, 1, @d)
END
-- MonthYear: '{89}Oct-2024', the month's number from January 2000 in two base-36 digits (so that MonthYear sorts as the
-- months run, as its lists ordered by it expect; the readers cut the text after its four characters), its name and year.
UPDATE PDate SET MonthYear = '{' + SUBSTRING('0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ', ((YEAR(Date) - 2000) * 12 + MONTH(Date) - 1) / 36 + 1, 1)
    + SUBSTRING('0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ', ((YEAR(Date) - 2000) * 12 + MONTH(Date) - 1) % 36 + 1, 1) + '}' + LEFT(DATENAME(month, Date), 3) + '-' + CAST(YEAR(Date) AS varchar(4))
-- Day, WeekDay, Week: the day of the month, the weekday's name, the week of the year.
UPDATE PDate SET Day = DAY(Date), WeekDay = DATENAME(weekday, Date), Week = DATEPART(week, Date)
-- MonthOrder: the month's place in the calendar year.
UPDATE PDate SET MonthOrder = MONTH(Date)
