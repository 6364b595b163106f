-- LS Audit Log Report (189's LSAuditLogReport), written from its page: the usage log (SelsalixAuditLog) of the users
-- below @LoginId (fnGetUserChildren) from @FromDate to @ToDate (the whole of the last day): of the users that
-- @UserIds lists as quoted ids ('id1','id2'; '' for all), the region @StateId (the user's PUSER area's, '' for all:
-- the page passes '') and the action @Action (ControlName; '' for all: the page passes ''); the latest first.
CREATE PROCEDURE prLSAuditLogDetails
    @LoginId varchar(15),
    @StateId varchar(15),
    @UserIds varchar(4000),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Action varchar(200)
AS
BEGIN
    SELECT u.Name AS [User], u.Login AS [Login], a.ControlName AS [Action], a.ChangeDescription AS [Description],
           CONVERT(varchar(20), a.ChangeDateTime, 120) AS [Date Time], a.IpAddress AS [IP Address]
    FROM SelsalixAuditLog a
    INNER JOIN UserMaster u ON u.Id = a.UserId
    WHERE a.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
      AND (ISNULL(@UserIds, '') = '' OR CHARINDEX('''' + a.UserId + '''', @UserIds) > 0)
      AND (ISNULL(@StateId, '') = ''
           OR a.UserId IN (SELECT p.UserId FROM PUSER p INNER JOIN AreaLevelMaster l ON l.AreaId = p.AreaId WHERE l.StateId = @StateId))
      AND (ISNULL(@Action, '') = '' OR a.ControlName = @Action)
      AND (ISNULL(@FromDate, '') = '' OR a.ChangeDateTime >= CONVERT(datetime, @FromDate))
      AND (ISNULL(@ToDate, '') = '' OR a.ChangeDateTime < DATEADD(DAY, 1, CONVERT(datetime, @ToDate)))
    ORDER BY a.ChangeDateTime DESC, a.Id DESC
END
