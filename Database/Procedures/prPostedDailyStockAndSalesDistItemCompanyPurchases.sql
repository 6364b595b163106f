-- A distributor's stock of each item as on @AsOnDate as the company sees it (companyopeningstockentry.aspx): its
-- company opening-stock corrections (CompanyOpeningStock), its purchases from the company (CompanyPurchases) and its
-- sales (free quantities included) up to that day. Stock reads 'whole cases (units)' (BPC units a case); the page
-- reads the units between the brackets and saves the count typed less them.
CREATE PROCEDURE prPostedDailyStockAndSalesDistItemCompanyPurchases
    @DistributorId varchar(15),
    @AsOnDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime
    SET @To = DATEADD(day, 1, CONVERT(datetime, @AsOnDate))

    SELECT r.ItemId, r.Item, r.ERPCode, r.BPC,
           CAST(CAST((r.Opening + r.Purchases - r.Sales) / r.BPC AS int) AS varchar(20)) + ' Cases ('
               + CAST(CAST(r.Opening + r.Purchases - r.Sales AS numeric(18, 2)) AS varchar(20)) + ')' AS Stock
    FROM (SELECT i.ItemId, i.Item, i.ERPCode, CASE WHEN i.BPC > 0 THEN i.BPC ELSE 1 END AS BPC,
                 CAST(ISNULL(SUM(m.Opening), 0) AS numeric(18, 2)) AS Opening,
                 CAST(ISNULL(SUM(m.Purchased), 0) AS numeric(18, 2)) AS Purchases,
                 CAST(ISNULL(SUM(m.Sold), 0) AS numeric(18, 2)) AS Sales
          FROM PItem i
          LEFT JOIN (SELECT ItemId, Date AS MoveDate, Stock AS Opening, 0 AS Purchased, 0 AS Sold FROM CompanyOpeningStock
                         WHERE DistributorId = @DistributorId
                     UNION ALL
                     SELECT ItemId, VoucherDate, 0, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM CompanyPurchases
                         WHERE DistributorId = @DistributorId
                     UNION ALL
                     SELECT ItemId, VoucherDate, 0, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales
                         WHERE DistributorId = @DistributorId) m
              ON m.ItemId = i.ItemId AND m.MoveDate < @To
          GROUP BY i.ItemId, i.Item, i.ERPCode, i.BPC) r
    ORDER BY r.Item
END
