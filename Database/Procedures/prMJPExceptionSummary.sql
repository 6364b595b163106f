-- MJP Exception Summary (316's MJPException, report 2): for the executives that prMJPExceptionListing picks (@UserId,
-- or those below @loginUserId in the zones @RegionId), from @FromDate to @ToDate ('dd-MMM-yyyy'): a row an executive,
-- with the outlet visits planned (MJPMasterDetails, EntityType 2), those visited (an order, SelrarenOrderMaster, from
-- the outlet that day), those missed, the unplanned visits, and the planned visits done as a share of those planned.
CREATE PROCEDURE prMJPExceptionSummary
    @loginUserId varchar(15),
    @RegionId varchar(max),
    @UserId varchar(max),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @UserId = REPLACE(REPLACE(ISNULL(@UserId, ''), '''', ''), ' ', '')

    SELECT p.UserId, p.Name
    INTO #Users
    FROM PUSER p
    WHERE (@UserId <> '' AND ',' + @UserId + ',' LIKE '%,' + p.UserId + ',%')
       OR (@UserId = '' AND p.IsActive = 1 AND p.Type = 2
           AND p.UserId IN (SELECT UserCode FROM fnGetUserChildren(@loginUserId))
           AND (@RegionId = '' OR EXISTS (SELECT 1 FROM UserAreaMapping m INNER JOIN AreaParentList l ON l.AreaParentId LIKE '%' + m.UserAreaId + '%'
                                          INNER JOIN AreaLevelMaster a ON a.AreaId = l.AreaId
                                          WHERE m.UserId = p.UserId AND ',' + @RegionId + ',' LIKE '%,' + a.ZoneId + ',%')))

    SELECT DISTINCT m.ExecutiveID AS UserId, CONVERT(date, d.PlannedDate) AS Day, CAST(CAST(d.EntityTypeID AS int) AS varchar(15)) AS Outlet
    INTO #Plan
    FROM MJPMaster m INNER JOIN MJPMasterDetails d ON d.MJPMasterID = m.ID
    WHERE d.EntityType = '2' AND m.ExecutiveID IN (SELECT UserId FROM #Users)
      AND d.PlannedDate >= @From AND d.PlannedDate < @To

    SELECT DISTINCT o.UserId, CONVERT(date, o.CurrentDateTime) AS Day, CAST(o.EntityId AS varchar(15)) AS Outlet
    INTO #Visits
    FROM SelrarenOrderMaster o
    WHERE o.UserId IN (SELECT UserId FROM #Users)
      AND o.CurrentDateTime >= @From AND o.CurrentDateTime < @To

    SELECT u.Name AS [Executive],
           (SELECT COUNT(*) FROM #Plan p WHERE p.UserId = u.UserId) AS [Planned],
           (SELECT COUNT(*) FROM #Plan p WHERE p.UserId = u.UserId
              AND EXISTS (SELECT 1 FROM #Visits v WHERE v.UserId = p.UserId AND v.Day = p.Day AND v.Outlet = p.Outlet)) AS [Planned Visited],
           (SELECT COUNT(*) FROM #Plan p WHERE p.UserId = u.UserId
              AND NOT EXISTS (SELECT 1 FROM #Visits v WHERE v.UserId = p.UserId AND v.Day = p.Day AND v.Outlet = p.Outlet)) AS [Missed],
           (SELECT COUNT(*) FROM #Visits v WHERE v.UserId = u.UserId
              AND NOT EXISTS (SELECT 1 FROM #Plan p WHERE p.UserId = v.UserId AND p.Day = v.Day AND p.Outlet = v.Outlet)) AS [Unplanned]
    INTO #Summary
    FROM #Users u
    WHERE EXISTS (SELECT 1 FROM #Plan p WHERE p.UserId = u.UserId) OR EXISTS (SELECT 1 FROM #Visits v WHERE v.UserId = u.UserId)

    SELECT s.Executive, s.Planned, s.[Planned Visited], s.Missed, s.Unplanned,
           CAST(CASE WHEN s.Planned = 0 THEN 0 ELSE ROUND(s.[Planned Visited] * 100.0 / s.Planned, 2) END AS numeric(18, 2)) AS [Compliance %]
    FROM #Summary s
    ORDER BY s.Executive

    DROP TABLE #Summary
    DROP TABLE #Visits
    DROP TABLE #Plan
    DROP TABLE #Users
END
