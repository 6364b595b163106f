-- Market share performance (MarketSharePerformance): each chosen distributor's sales (@Distributor: ids quoted,
-- comma separated) of each item, and its share of that item's sales among the chosen distributors.
CREATE PROCEDURE prMarketSharePerformance
    @LoginId varchar(15),
    @Distributor varchar(max)
AS
BEGIN
    SELECT s.DistributorId, s.ItemId, SUM(s.SaleQuantity) AS Qty, SUM(s.SaleQuantity * s.PriceToStockiest) AS Value
    INTO #Sold
    FROM Sales s
    WHERE CHARINDEX('''' + s.DistributorId + '''', @Distributor) > 0
    GROUP BY s.DistributorId, s.ItemId

    SELECT d.Distributor, i.Item, t.Qty AS [Sales_Quantity], t.Value AS [Sales_Value],
           CAST(ROUND(t.Value * 100.0 / NULLIF(a.Value, 0), 2) AS numeric(18,2)) AS [Market Share_%]
    FROM #Sold t
    INNER JOIN (SELECT ItemId, SUM(Value) AS Value FROM #Sold GROUP BY ItemId) a ON a.ItemId = t.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = t.DistributorId
    INNER JOIN PItem i ON i.ItemId = t.ItemId
    ORDER BY d.Distributor, i.Item
END
