-- Audit Log Report (324's AuditLogReport), written from its page: between @FromDate and @ToDate (the whole of the last
-- day), of the user @UserId chosen, of it and the users below it when @IsChild is 'True', or of every user below the
-- login @LoginUserId when @ShowAllUsers is 'True'. @WhereClause holds the page's filters, written on AuditTrail (the
-- login sessions: IPAddress) and AuditLog (the changes made in them: LogOfChanges). @IsDetail '0': each login session
-- with the number of changes made in it; '1': each change, numbered (ID) in the order made.
CREATE PROCEDURE prFetchAuditLogReport
    @LoginUserId varchar(15),
    @UserId varchar(15),
    @IsChild varchar(10),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @ShowAllUsers varchar(10),
    @WhereClause varchar(max),
    @IsDetail varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @Sql nvarchar(max)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))
    CREATE TABLE #Users (UserId varchar(15))
    IF @ShowAllUsers = 'True'
        INSERT INTO #Users (UserId) SELECT UserCode FROM fnGetUserChildren(@LoginUserId)
    ELSE IF @IsChild = 'True'
        INSERT INTO #Users (UserId) SELECT UserCode FROM fnGetUserChildren(@UserId)
    ELSE
        INSERT INTO #Users (UserId) VALUES (@UserId)
    IF @IsDetail = '1'
        SET @Sql = 'SELECT ROW_NUMBER() OVER (ORDER BY AuditLog.TimeOfChanges) AS ID, UserMaster.Name AS [User Name],
                AuditTrail.IPAddress AS [IP Address], CONVERT(varchar(20), AuditLog.TimeOfChanges, 120) AS [Time Of Changes],
                AuditLog.LogOfChanges AS [Log Of Changes]
            FROM AuditLog INNER JOIN UserMaster ON UserMaster.Id = AuditLog.UserId
            LEFT JOIN AuditTrail ON AuditTrail.SessionId = AuditLog.SessionId
            WHERE AuditLog.TimeOfChanges >= @From AND AuditLog.TimeOfChanges < @To
              AND AuditLog.UserId IN (SELECT UserId FROM #Users) ' + ISNULL(@WhereClause, '') + '
            ORDER BY AuditLog.TimeOfChanges'
    ELSE
        SET @Sql = 'SELECT UserMaster.Name AS [User Name], AuditTrail.IPAddress AS [IP Address],
                CONVERT(varchar(20), AuditTrail.LoginDateTime, 120) AS [Login Time], COUNT(AuditLog.LogOfChanges) AS Changes
            FROM AuditTrail INNER JOIN UserMaster ON UserMaster.Id = AuditTrail.UserId
            LEFT JOIN AuditLog ON AuditLog.SessionId = AuditTrail.SessionId
            WHERE AuditTrail.LoginDateTime >= @From AND AuditTrail.LoginDateTime < @To
              AND AuditTrail.UserId IN (SELECT UserId FROM #Users) ' + ISNULL(@WhereClause, '') + '
            GROUP BY UserMaster.Name, AuditTrail.SessionId, AuditTrail.IPAddress, AuditTrail.LoginDateTime
            ORDER BY AuditTrail.LoginDateTime'
    EXEC sp_executesql @Sql, N'@From datetime, @To datetime', @From, @To
    DROP TABLE #Users
END
