-- MJP Exception Listing (316's MJPException, report 1): the exceptions to the executives' journey plans in the months
-- @MonthName ('Jan-2026,Feb-2026,': PDate's MonthName-Year, comma-separated). Executives: the PUSER ids @UserId
-- (comma-separated), or else the active executives (PUSER type 2) below @loginUserId (fnGetUserChildren), narrowed to
-- the zones @RegionId (AreaLevelMaster.ZoneId of the areas under their mapped areas, AreaParentList) when given. A row an exception: an outlet planned
-- for a day (MJPMasterDetails, EntityType 2) that the executive took no order from that day (SelrarenOrderMaster):
-- 'Planned, not visited'; an outlet ordered from on a day that the plan did not hold: 'Visited, not planned'.
CREATE PROCEDURE prMJPExceptionListing
    @loginUserId varchar(15),
    @RegionId varchar(max),
    @UserId varchar(max),
    @MonthName varchar(max)
AS
BEGIN
    SET NOCOUNT ON
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @UserId = REPLACE(REPLACE(ISNULL(@UserId, ''), '''', ''), ' ', '')
    SET @MonthName = REPLACE(ISNULL(@MonthName, ''), ' ', '')

    SELECT p.UserId, p.Name
    INTO #Users
    FROM PUSER p
    WHERE (@UserId <> '' AND ',' + @UserId + ',' LIKE '%,' + p.UserId + ',%')
       OR (@UserId = '' AND p.IsActive = 1 AND p.Type = 2
           AND p.UserId IN (SELECT UserCode FROM fnGetUserChildren(@loginUserId))
           AND (@RegionId = '' OR EXISTS (SELECT 1 FROM UserAreaMapping m INNER JOIN AreaParentList l ON l.AreaParentId LIKE '%' + m.UserAreaId + '%'
                                          INNER JOIN AreaLevelMaster a ON a.AreaId = l.AreaId
                                          WHERE m.UserId = p.UserId AND ',' + @RegionId + ',' LIKE '%,' + a.ZoneId + ',%')))

    SELECT Date INTO #Days FROM PDate WHERE ',' + @MonthName LIKE '%,' + MonthName + '-' + CAST(Year AS varchar(4)) + ',%'

    SELECT DISTINCT m.ExecutiveID AS UserId, CONVERT(date, d.PlannedDate) AS Day, CAST(CAST(d.EntityTypeID AS int) AS varchar(15)) AS Outlet
    INTO #Plan
    FROM MJPMaster m INNER JOIN MJPMasterDetails d ON d.MJPMasterID = m.ID
    WHERE d.EntityType = '2' AND m.ExecutiveID IN (SELECT UserId FROM #Users)
      AND CONVERT(date, d.PlannedDate) IN (SELECT CONVERT(date, Date) FROM #Days)

    SELECT DISTINCT o.UserId, CONVERT(date, o.CurrentDateTime) AS Day, CAST(o.EntityId AS varchar(15)) AS Outlet
    INTO #Visits
    FROM SelrarenOrderMaster o
    WHERE o.UserId IN (SELECT UserId FROM #Users)
      AND CONVERT(date, o.CurrentDateTime) IN (SELECT CONVERT(date, Date) FROM #Days)

    SELECT x.Day, x.UserId, x.Outlet, x.Exception
    INTO #Exceptions
    FROM (SELECT p.Day, p.UserId, p.Outlet, 'Planned, not visited' AS Exception FROM #Plan p
          WHERE NOT EXISTS (SELECT 1 FROM #Visits v WHERE v.UserId = p.UserId AND v.Day = p.Day AND v.Outlet = p.Outlet)
          UNION ALL
          SELECT v.Day, v.UserId, v.Outlet, 'Visited, not planned' FROM #Visits v
          WHERE NOT EXISTS (SELECT 1 FROM #Plan p WHERE p.UserId = v.UserId AND p.Day = v.Day AND p.Outlet = v.Outlet)) x

    SELECT CONVERT(varchar(11), e.Day, 106) AS [Date], u.Name AS [Executive], ISNULL(c.Party, e.Outlet) AS [Outlet], e.Exception
    FROM #Exceptions e
    INNER JOIN #Users u ON u.UserId = e.UserId
    LEFT JOIN PCustomer c ON c.CustomerId = RIGHT(REPLICATE('0', 15) + e.Outlet, 15)
    ORDER BY e.Day, u.Name, [Outlet]

    DROP TABLE #Exceptions
    DROP TABLE #Visits
    DROP TABLE #Plan
    DROP TABLE #Days
    DROP TABLE #Users
END
