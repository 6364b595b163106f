-- Sales cost analysis (SalesCostAnalysis.aspx): a month's (@FromDate to @ToDate) sales of each distributor in the
-- user's areas and each item, valued at the distributor's price (SaleQuantity x PriceToStockiest), against their
-- cost: the sold and free quantity at the distributor's average purchase rate of the item up to @ToDate
-- (Purchases.Rate weighted by PurchaseQuantity). Margin = sale value - cost value, Margin % of the cost value.
-- @AbsPer (the page's Absolute Percentage, empty for all): only rows whose margin is at least that many per cent
-- either way.
CREATE PROCEDURE prSalesCostAnalysis
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @AbsPer varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT DistributorId, ItemId, CONVERT(float, SUM(ISNULL(PurchaseQuantity, 0) * ISNULL(Rate, 0))) / SUM(PurchaseQuantity) AS CostRate
    INTO #Cost
    FROM Purchases
    WHERE VoucherDate < @To AND ISNULL(PurchaseQuantity, 0) > 0
    GROUP BY DistributorId, ItemId

    SELECT p.Distributor, i.ERPCode AS [Item Code], i.Item,
           SUM(ISNULL(s.SaleQuantity, 0)) AS [Sale Qty], SUM(ISNULL(s.FreeQuantity, 0)) AS [Free Qty],
           ROUND(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)), 2) AS [Sale Value],
           ROUND(c.CostRate, 2) AS [Cost Rate],
           ROUND(SUM(ISNULL(s.SaleQuantity, 0) + ISNULL(s.FreeQuantity, 0)) * c.CostRate, 2) AS [Cost Value]
    INTO #SalesCost
    FROM Sales s
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN #Cost c ON c.DistributorId = s.DistributorId AND c.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND p.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                       WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%')
    GROUP BY p.Distributor, i.ERPCode, i.Item, c.CostRate

    SELECT Distributor, [Item Code], Item, [Sale Qty], [Free Qty], [Sale Value], [Cost Rate], [Cost Value],
           [Sale Value] - [Cost Value] AS Margin,
           CASE WHEN [Cost Value] > 0 THEN ROUND(CONVERT(float, [Sale Value] - [Cost Value]) * 100 / [Cost Value], 2) END AS [Margin %]
    FROM #SalesCost
    WHERE ISNULL(@AbsPer, '') = ''
       OR ([Cost Value] > 0 AND ABS(CONVERT(float, [Sale Value] - [Cost Value]) * 100 / [Cost Value]) >= CONVERT(float, @AbsPer))
    ORDER BY Distributor, Item
END
