-- Target against the orders booked (285's Target Vs Achievement Report, Order Booked), written from its page: for each
-- user below @LoginId (fnGetUserChildren) that the chosen targets (@TargetIds, TargetMaster ids, comma separated) hold
-- figures for (TargetDetails' EntityId), or only @Executive when one is chosen: his target (the figures' sum) and what
-- he booked (SelrarenOrderMaster's orders, their details' large and small units) within each figure's dates, with the
-- variance and the achievement in per cent. @LoginAreaId, @RowCol, @State and @DistributorStatus are accepted as the
-- page passes them.
CREATE PROCEDURE prTargetVsAchievementOrderBooked
    @LoginId varchar(15),
    @LoginAreaId varchar(15) = '',
    @TargetIds varchar(1000),
    @RowCol int = 0,
    @Executive varchar(15) = '',
    @State varchar(max) = '',
    @DistributorStatus varchar(5) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT d.EntityId AS UserId, d.FromDate, d.ToDate, ISNULL(d.Target, 0) AS Target, CAST(0 AS numeric(18, 3)) AS Achieved
    INTO #Figures
    FROM TargetDetails d
    WHERE CHARINDEX(',' + CAST(d.TargetMasterId AS varchar(20)) + ',', ',' + REPLACE(@TargetIds, ' ', '') + ',') > 0
      AND d.EntityId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
      AND (ISNULL(@Executive, '') = '' OR d.EntityId = @Executive)

    UPDATE #Figures SET Achieved = ISNULL((SELECT SUM(ISNULL(od.LargeUnit, 0) + ISNULL(od.SmallUnit, 0))
                                           FROM SelrarenOrderMaster om
                                           INNER JOIN SelrarenOrderDetails od ON od.OrderId = om.Id
                                           WHERE om.UserId = #Figures.UserId
                                             AND om.CurrentDateTime >= #Figures.FromDate AND om.CurrentDateTime < DATEADD(day, 1, #Figures.ToDate)), 0)

    SELECT u.Name AS SALESMAN, CAST(SUM(f.Target) AS numeric(18, 2)) AS TARGET, CAST(SUM(f.Achieved) AS numeric(18, 2)) AS ACHIEVED,
           CAST(SUM(f.Achieved) - SUM(f.Target) AS numeric(18, 2)) AS VARIANCE,
           CASE WHEN SUM(f.Target) <> 0 THEN CAST(ROUND(100.0 * SUM(f.Achieved) / SUM(f.Target), 2) AS numeric(18, 2)) END AS [ACH%]
    FROM #Figures f
    INNER JOIN UserMaster u ON u.Id = f.UserId
    GROUP BY f.UserId, u.Name
    ORDER BY u.Name
END
