-- The audit log between two dates (the whole of the last day) of the login and the users below it: the pages' rows
-- from the month tables (SelsalixAuditLog_yyyymm, operation via 'Web') and the portal's from SelsalixAuditLog ('Portal').
-- Filters (all when empty): one user (with the users below it when @IncludeChildren is '1'), one operation (OperationType),
-- one channel, one page (ControlName). MasterName is the page's screen name in CONTROLMASTER. The latest first.
-- With no month table in the dates, a Message row.
CREATE PROCEDURE prSelsalixAuditLogReport
    @LoginUserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @UserId varchar(15) = '',
    @Activity varchar(50) = '',
    @ActivityVia varchar(50) = '',
    @PageName varchar(200) = '',
    @IncludeChildren varchar(1) = '0'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @Month datetime, @Table varchar(40), @Tables int
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))
    CREATE TABLE #AuditUsers (UserCode varchar(15))
    INSERT INTO #AuditUsers EXEC prGetUserChildrenOnly @LoginUserId
    INSERT INTO #AuditUsers (UserCode) VALUES (@LoginUserId)
    CREATE TABLE #ChosenUsers (UserCode varchar(15))
    IF ISNULL(@UserId, '') <> ''
    BEGIN
        INSERT INTO #ChosenUsers (UserCode) VALUES (@UserId)
        IF @IncludeChildren = '1'
            INSERT INTO #ChosenUsers EXEC prGetUserChildrenOnly @UserId
    END
    CREATE TABLE #AuditRows (Id int, UserId varchar(15), MasterId varchar(100), ChangeDateTime datetime, ControlName varchar(200),
        ChangeDescription varchar(max), OperationType varchar(50), BeforeValue varchar(max), AfterValue varchar(max),
        IpAddress varchar(50), OperationVia varchar(10))
    INSERT INTO #AuditRows SELECT Id, UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType,
        BeforeValue, AfterValue, IpAddress, 'Portal' FROM SelsalixAuditLog WHERE ChangeDateTime >= @From AND ChangeDateTime < @To
    SET @Tables = 0
    SET @Month = DATEADD(DAY, 1 - DAY(@From), @From)
    WHILE @Month < @To
    BEGIN
        SET @Table = 'SelsalixAuditLog_' + CONVERT(varchar(6), @Month, 112)
        IF OBJECT_ID(@Table) IS NOT NULL
        BEGIN
            SET @Tables = @Tables + 1
            EXEC ('INSERT INTO #AuditRows SELECT Id, UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, ''Web'' FROM ' + @Table)
        END
        SET @Month = DATEADD(MONTH, 1, @Month)
    END
    IF @Tables = 0 AND NOT EXISTS (SELECT 1 FROM #AuditRows)
    BEGIN
        SELECT 'No audit log from ' + @FromDate + ' to ' + @ToDate AS Message
        RETURN
    END
    SELECT u.Name AS Executive, CONVERT(varchar(11), a.ChangeDateTime, 106) AS [Date], CONVERT(varchar(8), a.ChangeDateTime, 108) AS [Time],
           a.IpAddress AS IPAddress, a.ControlName AS PageName, a.OperationType AS Operation, a.MasterId,
           (SELECT TOP 1 c.Name FROM ControlMaster c WHERE c.Url = a.ControlName) AS MasterName,
           a.ChangeDescription AS Description, a.BeforeValue AS OldValue, a.AfterValue AS NewValue, a.OperationVia
    FROM #AuditRows a
    INNER JOIN UserMaster u ON u.Id = a.UserId
    WHERE a.ChangeDateTime >= @From AND a.ChangeDateTime < @To
      AND a.UserId IN (SELECT UserCode FROM #AuditUsers)
      AND (ISNULL(@UserId, '') = '' OR a.UserId IN (SELECT UserCode FROM #ChosenUsers))
      AND (ISNULL(@Activity, '') = '' OR a.OperationType = @Activity)
      AND (ISNULL(@ActivityVia, '') = '' OR a.OperationVia = @ActivityVia)
      AND (ISNULL(@PageName, '') = '' OR a.ControlName = @PageName)
    ORDER BY a.ChangeDateTime DESC, a.Id DESC
END
