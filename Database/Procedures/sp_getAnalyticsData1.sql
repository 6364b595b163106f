-- The dashboard's sales data: the sales value (Sales.SaleQuantity × PriceToStockiest) of the brands asked for
-- (@BrandId: their ids, comma-separated) by the distributors of the user (fnGetDistributorsOfUser), for each month
-- (MonthName 'NOV-2026', as the dashboard's month list names them), region (Level1) and state (Level2) of the
-- distributor's area (AreaLevelMaster) and item (SKU).
CREATE PROCEDURE sp_getAnalyticsData1
    @LoginUserId varchar(15),
    @BrandId nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    SELECT UPPER(LEFT(DATENAME(month, s.VoucherDate), 3)) + '-' + CAST(YEAR(s.VoucherDate) AS varchar(4)) AS MonthName,
           ISNULL(a.Region, '') AS Level1, ISNULL(a.State, '') AS Level2, i.Item AS SKU,
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS SalesValue
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = d.AreaId
    WHERE CHARINDEX(',' + i.BrandId + ',', ',' + @BrandId + ',') > 0
      AND s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@LoginUserId))
    GROUP BY UPPER(LEFT(DATENAME(month, s.VoucherDate), 3)) + '-' + CAST(YEAR(s.VoucherDate) AS varchar(4)), a.Region, a.State, i.Item
END
