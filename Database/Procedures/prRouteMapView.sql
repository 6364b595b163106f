-- A salesman's calls of a day, for 130's RouteMapView (written from it): @UserId the salesman, @Date the day as the
-- page's text (dd-MMM-yyyy). First the calls in the order made (SelrarenOrderMaster, EntityId the outlet): their number,
-- time, outlet (PCustomer) and its place (CustomerOnGoogleMap), and Productive 1 for an order with a line
-- (SelrarenOrderDetails); the page hands these to the map. Then one row: ProductiveCalls, UnProductiveCalls (calls
-- without a line), Activity (the day's other work in his journey plan, MJPMasterDetails EntityType 3) and TotalCalls.
CREATE PROCEDURE prRouteMapView
    @UserId varchar(15),
    @Date varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Day datetime
    SET @Day = CONVERT(datetime, @Date)

    SELECT ROW_NUMBER() OVER (ORDER BY om.CurrentDateTime, om.Id) AS Sequence, CONVERT(varchar(5), om.CurrentDateTime, 108) AS CallTime,
           c.CustomerId, c.Party, g.Latitude, g.Longitude,
           CASE WHEN EXISTS (SELECT 1 FROM SelrarenOrderDetails d WHERE d.OrderId = om.Id) THEN 1 ELSE 0 END AS Productive
    INTO #Calls
    FROM SelrarenOrderMaster om
    LEFT JOIN PCustomer c ON CAST(c.CustomerId AS int) = om.EntityId
    LEFT JOIN CustomerOnGoogleMap g ON g.CustomerId = c.CustomerId
    WHERE om.UserId = @UserId AND om.CurrentDateTime >= @Day AND om.CurrentDateTime < DATEADD(day, 1, @Day)

    SELECT Sequence, CallTime, CustomerId, Party, Latitude, Longitude, Productive FROM #Calls ORDER BY Sequence

    SELECT (SELECT COUNT(*) FROM #Calls WHERE Productive = 1) AS ProductiveCalls,
           (SELECT COUNT(*) FROM #Calls WHERE Productive = 0) AS UnProductiveCalls,
           (SELECT COUNT(*) FROM MJPMaster m INNER JOIN MJPMasterDetails d ON d.MJPMasterID = m.ID
            WHERE m.ExecutiveID = @UserId AND d.EntityType = '3' AND d.PlannedDate >= @Day AND d.PlannedDate < DATEADD(day, 1, @Day)) AS Activity,
           (SELECT COUNT(*) FROM #Calls) AS TotalCalls
END
