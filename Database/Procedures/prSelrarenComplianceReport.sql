-- Compliance of the salesmen's days (269's pridaTiat.SelsalixMiniComplianceReport), from the orders they booked
-- (SelrarenOrderMaster/Details) from @FromDate to @ToDate: @ExecutiveId's, or when it is '' those under @UserId
-- (@IncludeChildren '1') or @UserId's own ('0'). For each salesman and day: the outlets planned in his journey plan
-- (MJPMasterDetails, EntityType 2) and those of them ordered from, the unplanned outlets, the calls (orders), the
-- productive calls (with a line), lines, units, value, the compliance % (planned outlets visited), the first and
-- last call, and the time between them (TotalCallTime).
CREATE PROCEDURE prSelrarenComplianceReport
    @UserId varchar(15), @ExecutiveId varchar(15), @FromDate datetime, @ToDate datetime, @IncludeChildren varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    SELECT om.Id, om.UserId, CONVERT(date, om.CurrentDateTime) AS Day, om.CurrentDateTime, CAST(om.EntityId AS varchar(15)) AS Outlet,
           (SELECT COUNT(*) FROM SelrarenOrderDetails d WHERE d.OrderId = om.Id) AS Lines,
           (SELECT SUM(ISNULL(d.LargeUnit, 0) * ISNULL(i.BPC, 1) + ISNULL(d.SmallUnit, 0)) FROM SelrarenOrderDetails d LEFT JOIN PItem i ON i.ItemId = d.ItemId WHERE d.OrderId = om.Id) AS Units,
           (SELECT SUM((ISNULL(d.LargeUnit, 0) * ISNULL(i.BPC, 1) + ISNULL(d.SmallUnit, 0)) * ISNULL(d.Rate, 0)) FROM SelrarenOrderDetails d LEFT JOIN PItem i ON i.ItemId = d.ItemId WHERE d.OrderId = om.Id) AS Value
    INTO #Calls
    FROM SelrarenOrderMaster om
    WHERE om.CurrentDateTime >= @FromDate AND om.CurrentDateTime < DATEADD(day, 1, @ToDate)
      AND (@ExecutiveId <> '' AND om.UserId = @ExecutiveId
           OR @ExecutiveId = '' AND @IncludeChildren = '1' AND om.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
           OR @ExecutiveId = '' AND @IncludeChildren <> '1' AND om.UserId = @UserId)

    SELECT DISTINCT m.ExecutiveID AS UserId, CONVERT(date, d.PlannedDate) AS Day, CAST(CAST(d.EntityTypeID AS int) AS varchar(15)) AS Outlet
    INTO #Plan
    FROM MJPMaster m INNER JOIN MJPMasterDetails d ON d.MJPMasterID = m.ID
    WHERE d.EntityType = '2' AND m.ExecutiveID IN (SELECT UserId FROM #Calls)
      AND d.PlannedDate >= @FromDate AND d.PlannedDate < DATEADD(day, 1, @ToDate)

    SELECT k.Day, k.UserId, COUNT(*) AS Calls, SUM(CASE WHEN k.Lines > 0 THEN 1 ELSE 0 END) AS Productive,
           SUM(k.Lines) AS Lines, SUM(ISNULL(k.Units, 0)) AS Units, SUM(ISNULL(k.Value, 0)) AS Value,
           MIN(k.CurrentDateTime) AS FirstCall, MAX(k.CurrentDateTime) AS LastCall,
           (SELECT COUNT(*) FROM #Plan p WHERE p.UserId = k.UserId AND p.Day = k.Day) AS Planned,
           (SELECT COUNT(*) FROM #Plan p WHERE p.UserId = k.UserId AND p.Day = k.Day
              AND p.Outlet IN (SELECT c.Outlet FROM #Calls c WHERE c.UserId = k.UserId AND c.Day = k.Day)) AS Visited,
           (SELECT COUNT(DISTINCT c.Outlet) FROM #Calls c WHERE c.UserId = k.UserId AND c.Day = k.Day
              AND c.Outlet NOT IN (SELECT p.Outlet FROM #Plan p WHERE p.UserId = k.UserId AND p.Day = k.Day)) AS Unplanned
    INTO #Days
    FROM #Calls k
    GROUP BY k.Day, k.UserId

    SELECT CONVERT(varchar(11), x.Day, 106) AS [Date], u.Name AS Executive,
           ISNULL((SELECT MAX(pu.Name) FROM OrganizationTree o INNER JOIN UserMaster pu ON pu.Id = o.ParentId WHERE o.UserId = x.UserId), '') AS Manager,
           x.Planned AS [Planned Outlets], x.Visited AS [Planned Visited], x.Unplanned AS [Unplanned Outlets],
           x.Calls AS [Total Calls], x.Productive AS [Productive Calls], x.Lines, x.Units, CAST(x.Value AS numeric(18, 2)) AS Value,
           CAST(CASE WHEN x.Planned = 0 THEN 0 ELSE ROUND(x.Visited * 100.0 / x.Planned, 2) END AS numeric(18, 2)) AS [Compliance %],
           CONVERT(varchar(8), x.FirstCall, 108) AS [First Call], CONVERT(varchar(8), x.LastCall, 108) AS [Last Call],
           CONVERT(varchar(8), DATEADD(second, DATEDIFF(second, x.FirstCall, x.LastCall), CAST('1900-01-01' AS datetime)), 108) AS TotalCallTime
    FROM #Days x INNER JOIN UserMaster u ON u.Id = x.UserId
    ORDER BY x.Day, u.Name
END
