-- The portal's usage log (SelsalixAuditLog) between two dates (the whole of the last day): of one user (all for
-- an empty id), one action (ControlName; all when empty), and the users allocated dealers of a franchise
-- (DistributorDivisionSalesman; all for an empty one or '0'); the latest first.
CREATE PROCEDURE prJALTELIOSSPAuditLog
    @UserId varchar(15) = NULL,
    @Action varchar(200) = NULL,
    @FromDate varchar(30) = NULL,
    @ToDate varchar(30) = NULL,
    @Franchise varchar(15) = NULL
AS
BEGIN
    SELECT u.Name AS [User], u.Login AS [Login], a.ControlName AS [Action], a.ChangeDescription AS [Description],
           CONVERT(varchar(20), a.ChangeDateTime, 120) AS [Date Time], a.IpAddress AS [IP Address]
    FROM SelsalixAuditLog a
    INNER JOIN UserMaster u ON u.Id = a.UserId
    WHERE (ISNULL(@UserId, '') = '' OR a.UserId = @UserId)
      AND (ISNULL(@Action, '') = '' OR a.ControlName = @Action)
      AND (ISNULL(@FromDate, '') = '' OR a.ChangeDateTime >= CONVERT(datetime, @FromDate))
      AND (ISNULL(@ToDate, '') = '' OR a.ChangeDateTime < DATEADD(DAY, 1, CONVERT(datetime, @ToDate)))
      AND (ISNULL(@Franchise, '') IN ('', '0')
           OR a.UserId IN (SELECT UserId FROM DistributorDivisionSalesman WHERE DivisionId = @Franchise))
    ORDER BY a.ChangeDateTime DESC, a.Id DESC
END
