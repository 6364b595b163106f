-- JALTELIO Portal Audit Log Details (113's JALTELIOPortalAuditLogDetails): the portal's usage log (SelsalixAuditLog)
-- of the users below @LoginUserId (fnGetUserChildren) from @FromDate to @ToDate (the whole of the last day): of the
-- user @UserName names (its id; '' all), the action @ReportName (ControlName; '' all), and the users allocated dealers of
-- the franchise @FranchiseId (DistributorDivisionSalesman's division; '' all); the latest first.
CREATE PROCEDURE pr_JALTELIOPortalAuditLogDetails
    @LoginUserId varchar(15),
    @UserName varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @ReportName varchar(200),
    @FranchiseId varchar(15)
AS
BEGIN
    SELECT u.Name AS [User], u.Login AS [Login], a.ControlName AS [Action], a.ChangeDescription AS [Description],
           CONVERT(varchar(20), a.ChangeDateTime, 120) AS [Date Time], a.IpAddress AS [IP Address]
    FROM SelsalixAuditLog a
    INNER JOIN UserMaster u ON u.Id = a.UserId
    WHERE a.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginUserId))
      AND (ISNULL(@UserName, '') = '' OR a.UserId = @UserName)
      AND (ISNULL(@ReportName, '') = '' OR a.ControlName = @ReportName)
      AND (ISNULL(@FromDate, '') = '' OR a.ChangeDateTime >= CONVERT(datetime, @FromDate))
      AND (ISNULL(@ToDate, '') = '' OR a.ChangeDateTime < DATEADD(DAY, 1, CONVERT(datetime, @ToDate)))
      AND (ISNULL(@FranchiseId, '') = ''
           OR a.UserId IN (SELECT UserId FROM DistributorDivisionSalesman WHERE DivisionId = @FranchiseId))
    ORDER BY a.ChangeDateTime DESC, a.Id DESC
END
