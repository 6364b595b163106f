-- The orders that salesmen booked (SelrarenOrderMaster/Details) from @FromDate to @ToDate, by the salesmen under
-- @LoginUserID, as the report that @ReportId names on the Order Booked Report (153's zylemminiorderbookedreport, which passes the parameters by these names): 1 each order (productive calls),
-- 2 each item (@UOM 'Cases' gives cases of PItem.BPC, else units), 3 each party, 4 each salesman's first and
-- last order of a day, 5 each area, 7 each distributor (the party's default distributor) and party, 8 each
-- salesman's totals (DSR summary), 9 the days each salesman booked orders (attendance), 10 each order line (DSR).
-- An empty filter takes all. Value: quantity in units times the rate. @ItemId, @CustomerId, @ItemClassId are not read.
CREATE PROCEDURE pr_SelrarenOrderBookedReport
    @LoginUserID varchar(15), @SalesmanId varchar(15), @ItemId varchar(15), @CustomerId varchar(15), @RouteId varchar(15),
    @DivisionId varchar(15), @BrandId varchar(15), @ItemClassId varchar(15), @ItemGroupId varchar(15),
    @FromDate datetime, @ToDate datetime, @DistributorId varchar(15), @BranchId varchar(15), @ReportId int,
    @UOM varchar(10)
AS
BEGIN
    SET NOCOUNT ON

    SELECT om.Id AS OrderId, om.CurrentDateTime AS OrderTime, u.Name AS Salesman, c.Party, ISNULL(c.Area, '') AS Area,
           ISNULL(dist.Distributor, '') AS Distributor, i.Item, ISNULL(i.BPC, 1) AS BPC,
           ISNULL(d.LargeUnit, 0) * ISNULL(i.BPC, 1) + ISNULL(d.SmallUnit, 0) AS Units, ISNULL(d.Rate, 0) AS Rate
    INTO #Orders
    FROM SelrarenOrderMaster om
    INNER JOIN SelrarenOrderDetails d ON d.OrderId = om.Id
    INNER JOIN PItem i ON i.ItemId = d.ItemId
    INNER JOIN PCustomer c ON CAST(c.CustomerId AS int) = om.EntityId
    INNER JOIN UserMaster u ON u.Id = om.UserId
    LEFT JOIN PDistributor dist ON dist.DistributorId = c.DefaultDistributorId
    WHERE om.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginUserID))
      AND om.CurrentDateTime >= @FromDate AND om.CurrentDateTime < DATEADD(day, 1, @ToDate)
      AND (@SalesmanId = '' OR om.UserId = @SalesmanId) AND (@BranchId = '' OR u.BranchId = @BranchId)
      AND (@RouteId = '' OR c.RouteId = @RouteId) AND (@DistributorId = '' OR c.DefaultDistributorId = @DistributorId)
      AND (@DivisionId = '' OR i.DivisionId = @DivisionId) AND (@BrandId = '' OR i.BrandId = @BrandId)
      AND (@ItemGroupId = '' OR i.ItemGroupId = @ItemGroupId)

    IF @ReportId = 1
        SELECT OrderId AS [Order No], CONVERT(varchar(11), MIN(OrderTime), 106) AS [Date], Salesman, Party,
               COUNT(*) AS Lines, SUM(Units * Rate) AS [Value]
        FROM #Orders GROUP BY OrderId, Salesman, Party ORDER BY MIN(OrderTime)
    ELSE IF @ReportId = 2
        SELECT Item, CASE WHEN @UOM = 'Cases' THEN SUM(CAST(Units AS numeric(18, 2)) / BPC) ELSE SUM(Units) END AS Quantity,
               SUM(Units * Rate) AS [Value]
        FROM #Orders GROUP BY Item ORDER BY Item
    ELSE IF @ReportId = 3
        SELECT Party, COUNT(DISTINCT OrderId) AS Orders, SUM(Units) AS Units, SUM(Units * Rate) AS [Value]
        FROM #Orders GROUP BY Party ORDER BY Party
    ELSE IF @ReportId = 4
        SELECT Salesman, CONVERT(varchar(11), CONVERT(date, OrderTime), 106) AS [Date],
               CONVERT(varchar(5), MIN(OrderTime), 108) AS [First Order], CONVERT(varchar(5), MAX(OrderTime), 108) AS [Last Order]
        FROM #Orders GROUP BY Salesman, CONVERT(date, OrderTime) ORDER BY Salesman, CONVERT(date, OrderTime)
    ELSE IF @ReportId = 5
        SELECT Area, COUNT(DISTINCT Party) AS Parties, COUNT(DISTINCT OrderId) AS Orders, SUM(Units * Rate) AS [Value]
        FROM #Orders GROUP BY Area ORDER BY Area
    ELSE IF @ReportId = 7
        SELECT Distributor, Party, COUNT(DISTINCT OrderId) AS Orders, SUM(Units * Rate) AS [Value]
        FROM #Orders GROUP BY Distributor, Party ORDER BY Distributor, Party
    ELSE IF @ReportId = 8
        SELECT Salesman, COUNT(DISTINCT CONVERT(date, OrderTime)) AS Days, COUNT(DISTINCT Party) AS [Productive Calls],
               COUNT(DISTINCT OrderId) AS Orders, SUM(Units * Rate) AS [Value]
        FROM #Orders GROUP BY Salesman ORDER BY Salesman
    ELSE IF @ReportId = 9
        SELECT Salesman, COUNT(DISTINCT CONVERT(date, OrderTime)) AS [Days Present]
        FROM #Orders GROUP BY Salesman ORDER BY Salesman
    ELSE IF @ReportId = 10
        SELECT OrderId AS [Order No], CONVERT(varchar(11), OrderTime, 106) AS [Date], Salesman, Party, Item, Units,
               Rate, Units * Rate AS [Value]
        FROM #Orders ORDER BY OrderTime, OrderId, Item
END
