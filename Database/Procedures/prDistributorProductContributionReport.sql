-- 230's Distributor Product Contribution Report: for each distributor of @DistList (its ids quoted and joined with commas:
-- 'id1','id2') the month's sales (Sales.SaleQuantity) of each of its items, with the brand, and the item's share of the
-- distributor's sales of that month in per cent.
CREATE PROCEDURE prDistributorProductContributionReport
    @DistList varchar(8000),
    @Month int,
    @Year int
AS
BEGIN
    SET NOCOUNT ON
    SELECT s.DistributorId, i.Brand, i.Item, SUM(s.SaleQuantity) AS Qty
    INTO #ItemSales
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE CHARINDEX('''' + s.DistributorId + '''', @DistList) > 0
      AND MONTH(s.VoucherDate) = @Month AND YEAR(s.VoucherDate) = @Year
    GROUP BY s.DistributorId, i.Brand, i.Item

    SELECT d.Distributor, x.Brand, x.Item, x.Qty AS Quantity,
           CAST(ROUND(x.Qty * 100.0 / t.Total, 2) AS decimal(18,2)) AS [Contribution %]
    FROM #ItemSales x
    INNER JOIN (SELECT DistributorId, SUM(Qty) AS Total FROM #ItemSales GROUP BY DistributorId) t ON t.DistributorId = x.DistributorId
    INNER JOIN PDistributor d ON d.DistributorId = x.DistributorId
    WHERE t.Total <> 0
    ORDER BY d.Distributor, x.Brand, x.Item

    DROP TABLE #ItemSales
END
