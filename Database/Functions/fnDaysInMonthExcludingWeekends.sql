-- The days of the month @Month of the year @Year that are not a Saturday or a Sunday (302's TSM Productivity shows
-- them as the month's working days).
CREATE FUNCTION fnDaysInMonthExcludingWeekends (@Year int, @Month int)
RETURNS int
AS
BEGIN
    DECLARE @Day datetime, @End datetime, @Count int
    SET @Day = DATEADD(month, (@Year - 1900) * 12 + @Month - 1, 0)
    SET @End = DATEADD(month, 1, @Day)
    SET @Count = 0
    WHILE @Day < @End
    BEGIN
        IF DATENAME(weekday, @Day) NOT IN ('Saturday', 'Sunday') SET @Count = @Count + 1
        SET @Day = DATEADD(day, 1, @Day)
    END
    RETURN @Count
END
