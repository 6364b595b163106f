-- The orders that salesmen booked (SelrarenOrderMaster/Details), as SelrarenOrderBooked asks for them by its collection
-- type: 'Order Wise' each order with its value, 'Item Wise' each item's units and value, 'Day Wise' each salesman's
-- orders on @FromDate alone (@ToDate is not read). Value: quantity in units (cases of PItem.BPC plus units) times the
-- rate. An empty filter takes all; @CityId takes the parties of the areas under it. @IsCSV and @IsParentIndividual are
-- not read. 253's page puts the logged-in user's id first (@UserId, not read) and hands the type's Id in
-- SelrarenPlusCollectionType (-1: all, read as Order Wise); the name is taken from there.
CREATE PROCEDURE prOrderBookingReport
    @UserId varchar(15), @SalesmanId varchar(15), @CustomerId varchar(15), @FromDate datetime, @ToDate datetime,
    @RouteId varchar(15), @DistributorId varchar(15), @CityId varchar(15), @IsCSV varchar(1),
    @CollectionType varchar(50), @IsParentIndividual varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    SELECT @CollectionType = [Type] FROM SelrarenPlusCollectionType WHERE CAST(Id AS varchar(50)) = @CollectionType
    IF @CollectionType = 'Day Wise' SET @ToDate = @FromDate

    SELECT om.Id AS OrderId, om.CurrentDateTime AS OrderTime, u.Name AS Salesman, c.Party, i.Item,
           ISNULL(d.LargeUnit, 0) * ISNULL(i.BPC, 1) + ISNULL(d.SmallUnit, 0) AS Units, ISNULL(d.Rate, 0) AS Rate
    INTO #Orders
    FROM SelrarenOrderMaster om
    INNER JOIN SelrarenOrderDetails d ON d.OrderId = om.Id
    INNER JOIN PItem i ON i.ItemId = d.ItemId
    INNER JOIN PCustomer c ON CAST(c.CustomerId AS int) = om.EntityId
    INNER JOIN UserMaster u ON u.Id = om.UserId
    WHERE om.CurrentDateTime >= @FromDate AND om.CurrentDateTime < DATEADD(day, 1, @ToDate)
      AND (@SalesmanId = '' OR om.UserId = @SalesmanId) AND (@CustomerId = '' OR c.CustomerId = @CustomerId)
      AND (@RouteId = '' OR c.RouteId = @RouteId) AND (@DistributorId = '' OR c.DefaultDistributorId = @DistributorId)
      AND (@CityId = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @CityId + '%'))

    IF @CollectionType = 'Item Wise'
        SELECT Item, SUM(Units) AS Units, SUM(Units * Rate) AS Value FROM #Orders GROUP BY Item ORDER BY Item
    ELSE IF @CollectionType = 'Day Wise'
        SELECT Salesman, COUNT(DISTINCT OrderId) AS Orders, SUM(Units * Rate) AS Value FROM #Orders GROUP BY Salesman ORDER BY Salesman
    ELSE
        SELECT OrderId AS [Order No], CONVERT(varchar(11), MIN(OrderTime), 106) AS [Order Date], Salesman, Party,
               SUM(Units * Rate) AS Value
        FROM #Orders GROUP BY OrderId, Salesman, Party ORDER BY OrderId
END
