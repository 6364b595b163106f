-- The audit log report of 286's SelsalixAuditLogReport, between two dates (the whole of the last day), of the login
-- (@UserId) and the users below it: the pages' entries from the month tables (SelsalixAuditLog_yyyymm) and the
-- portal's from SelsalixAuditLog. Filters (all when empty): one user (@Salesman), one module (@Module, an
-- AuditLogReportControl Id: its page's entries), one action (@Action, the OperationType), a keyword found in the
-- description, master id, old or new value. @ReportAs 'S': the entries counted by executive, page and operation;
-- else each entry, the latest first.
CREATE PROCEDURE prAuditLogReport
    @UserId varchar(15),
    @Salesman varchar(15) = '',
    @Module varchar(15) = '',
    @Action varchar(50) = '',
    @ReportAs varchar(1) = 'D',
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Keyword varchar(200) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @Month datetime, @Table varchar(40), @Page varchar(200)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))
    SELECT @Page = ControlName FROM AuditLogReportControl WHERE CAST(Id AS varchar(15)) = @Module
    CREATE TABLE #AuditRows (Id int, UserId varchar(15), MasterId varchar(100), ChangeDateTime datetime, ControlName varchar(200),
        ChangeDescription varchar(max), OperationType varchar(50), BeforeValue varchar(max), AfterValue varchar(max), IpAddress varchar(50))
    INSERT INTO #AuditRows SELECT Id, UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType,
        BeforeValue, AfterValue, IpAddress FROM SelsalixAuditLog WHERE ChangeDateTime >= @From AND ChangeDateTime < @To
    SET @Month = DATEADD(DAY, 1 - DAY(@From), @From)
    WHILE @Month < @To
    BEGIN
        SET @Table = 'SelsalixAuditLog_' + CONVERT(varchar(6), @Month, 112)
        IF OBJECT_ID(@Table) IS NOT NULL
            EXEC ('INSERT INTO #AuditRows SELECT Id, UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress FROM ' + @Table)
        SET @Month = DATEADD(MONTH, 1, @Month)
    END
    SELECT a.* INTO #Chosen
    FROM #AuditRows a
    WHERE a.ChangeDateTime >= @From AND a.ChangeDateTime < @To
      AND a.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (ISNULL(@Salesman, '') = '' OR a.UserId = @Salesman)
      AND (ISNULL(@Module, '') = '' OR a.ControlName = @Page)
      AND (ISNULL(@Action, '') = '' OR a.OperationType = @Action)
      AND (ISNULL(@Keyword, '') = '' OR a.ChangeDescription LIKE '%' + @Keyword + '%' OR a.MasterId LIKE '%' + @Keyword + '%'
           OR a.BeforeValue LIKE '%' + @Keyword + '%' OR a.AfterValue LIKE '%' + @Keyword + '%')
    IF @ReportAs = 'S'
        SELECT u.Name AS Executive, c.ControlName AS PageName, c.OperationType AS Operation, COUNT(*) AS Entries
        FROM #Chosen c INNER JOIN UserMaster u ON u.Id = c.UserId
        GROUP BY u.Name, c.ControlName, c.OperationType
        ORDER BY u.Name, c.ControlName, c.OperationType
    ELSE
        SELECT u.Name AS Executive, CONVERT(varchar(11), c.ChangeDateTime, 106) AS [Date], CONVERT(varchar(8), c.ChangeDateTime, 108) AS [Time],
               c.IpAddress AS IPAddress, c.ControlName AS PageName, c.OperationType AS Operation, c.MasterId,
               c.ChangeDescription AS Description, c.BeforeValue AS OldValue, c.AfterValue AS NewValue
        FROM #Chosen c INNER JOIN UserMaster u ON u.Id = c.UserId
        ORDER BY c.ChangeDateTime DESC, c.Id DESC
    DROP TABLE #Chosen
    DROP TABLE #AuditRows
END
