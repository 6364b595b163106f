-- The calendar the portal's month and year lists read: the first day of every month from 2015 to 2035.
DECLARE @d datetime
SET @d = '20150101'
WHILE @d < '20360101'
BEGIN
    INSERT INTO PDate (Date, Month, FullMonthName, Year) VALUES (@d, MONTH(@d), DATENAME(month, @d), YEAR(@d))
    SET @d = DATEADD(month, 1, @d)
END
-- MonthYear: '{07}Oct-2024', the month's order in the financial year (April first), its name and year.
UPDATE PDate SET MonthYear = '{' + RIGHT('0' + CAST((MONTH(Date) + 8) % 12 + 1 AS varchar(2)), 2) + '}' + LEFT(DATENAME(month, Date), 3) + '-' + CAST(YEAR(Date) AS varchar(4))
