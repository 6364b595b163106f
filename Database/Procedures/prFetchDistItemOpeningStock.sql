-- 326's Distributor Sales Entry Online: the active items (PItem) for a distributor's month (@FromDate to @ToDate), each
-- with its opening stock (the distributor's last ClosingStock before the month), its purchases and sales in the month,
-- its stock in transit and its closing stock (opening + purchases - sales), each in cases (of the item's BPC) and
-- units. @IsDistributor is '1' for a distributor, '0' for a retailer (whose stock no table holds: zeros but its
-- sales); @LoginId and @Division are accepted as the page sends them. The page reads the columns by position.
CREATE PROCEDURE prFetchDistItemOpeningStock
    @LoginId varchar(50),
    @DistributorId varchar(15),
    @FromDate datetime,
    @ToDate datetime,
    @Division varchar(50),
    @IsDistributor varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    SELECT i.ItemId AS ID, i.Item,
           i.Opening / i.BPC AS OPENINGSTOCK_CASES, i.Opening % i.BPC AS OPENINGSTOCK_UNIT,
           i.Purchased / i.BPC AS PURCHASES_CASES, i.Purchased % i.BPC AS PURCHASES_UNIT,
           i.Sold / i.BPC AS SALE_CASES, i.Sold % i.BPC AS SALE_UNIT,
           i.Transit / i.BPC AS TRANSIT_CASES, i.Transit % i.BPC AS TRANSIT_UNIT,
           (i.Opening + i.Purchased - i.Sold) / i.BPC AS CLOSING_CASES, (i.Opening + i.Purchased - i.Sold) % i.BPC AS CLOSING_UNIT,
           i.BPC
    FROM (SELECT p.ItemId, p.Item, ISNULL(NULLIF(p.BPC, 0), 1) AS BPC,
                 CAST(ISNULL((SELECT TOP 1 c.ClosingStock FROM ClosingStock c WHERE c.DistributorId = @DistributorId AND c.ItemId = p.ItemId
                              AND c.ClosingAsOnDate < @FromDate ORDER BY c.ClosingAsOnDate DESC), 0) AS int) AS Opening,
                 CAST(ISNULL((SELECT SUM(u.PurchaseQuantity) FROM Purchases u WHERE u.DistributorId = @DistributorId AND u.ItemId = p.ItemId
                              AND u.VoucherDate >= @FromDate AND u.VoucherDate < DATEADD(day, 1, @ToDate)), 0) AS int) AS Purchased,
                 CAST(ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s WHERE s.DistributorId = @DistributorId AND s.ItemId = p.ItemId
                              AND s.VoucherDate >= @FromDate AND s.VoucherDate < DATEADD(day, 1, @ToDate)), 0) AS int) AS Sold,
                 CAST(ISNULL((SELECT TOP 1 c.StockInTransit FROM ClosingStock c WHERE c.DistributorId = @DistributorId AND c.ItemId = p.ItemId
                              AND c.ClosingAsOnDate < DATEADD(day, 1, @ToDate) ORDER BY c.ClosingAsOnDate DESC), 0) AS int) AS Transit
          FROM PItem p
          WHERE p.IsActive = 1) i
    ORDER BY i.Item
END
