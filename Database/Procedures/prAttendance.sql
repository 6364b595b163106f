-- The attendance of the salesmen (PUSER types 2 and 6, active) below @LoginId (fnGetUserChildren) in month @Month of
-- @Year, written from its caller (294's AttendanceReport; 172's copy calls it the same way): @UserId is the chosen users as quoted ids ('u1','u2'), empty
-- for all. One row a user a day: Present on a day the user took an order in the mobile app (SelrarenOrderMaster), with
-- the orders; Holiday on a HolidayMaster date; Absent otherwise.
CREATE PROCEDURE prAttendance
    @LoginId varchar(15),
    @UserId varchar(max),
    @Month int,
    @Year int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = DATEFROMPARTS(@Year, @Month, 1)
    SET @To = DATEADD(month, 1, @From)

    ;WITH Days (Day) AS (
        SELECT @From
        UNION ALL
        SELECT DATEADD(day, 1, Day) FROM Days WHERE DATEADD(day, 1, Day) < @To
    )
    SELECT p.Name AS [User Name], CONVERT(varchar(11), d.Day, 106) AS [Date], DATENAME(weekday, d.Day) AS [Day],
           CASE WHEN (SELECT COUNT(*) FROM SelrarenOrderMaster o WHERE o.UserId = p.UserId AND o.CurrentDateTime >= d.Day AND o.CurrentDateTime < DATEADD(day, 1, d.Day)) > 0 THEN 'Present'
                WHEN EXISTS (SELECT 1 FROM HolidayMaster h WHERE h.Date >= d.Day AND h.Date < DATEADD(day, 1, d.Day)) THEN 'Holiday'
                ELSE 'Absent' END AS [Attendance],
           (SELECT COUNT(*) FROM SelrarenOrderMaster o WHERE o.UserId = p.UserId AND o.CurrentDateTime >= d.Day AND o.CurrentDateTime < DATEADD(day, 1, d.Day)) AS [Orders]
    FROM PUSER p
    CROSS JOIN Days d
    WHERE p.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
      AND p.Type IN (2, 6) AND p.IsActive = 1
      AND (ISNULL(@UserId, '') = '' OR CHARINDEX('''' + p.UserId + '''', @UserId) > 0)
    ORDER BY p.Name, d.Day
END
