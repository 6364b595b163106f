-- 215's Omron Stock and Sales Report: for each distributor of the city @city (PDistributor.Area, the name the page
-- shows; @ERPCode one of them, '' every one) and each item it bought, sold or corrected up to @todate (@Item an item's
-- name, '' every one; the distributor's unknown item left out), its stock and sales in quantity over @fromdate to
-- @todate, in the column order the page totals by position: the rate (the highest price to stockist of its lines), the
-- opening stock (purchases less sales, free quantities and stock corrections in OpeningStock included, before
-- @fromdate), the period's purchases, free quantity received, purchase returns (purchase lines of negative quantity),
-- the total (opening + purchases + free - returns), sales, sales returns (sale lines of negative quantity), free
-- quantity given, the closing stock (total - sales + returns - free, with the period's corrections) and its value.
-- @UOMId is the unit (UOMMaster.ConvToBase: 'PITEM.BPC' the item's BPC, else the item's own unit).
CREATE PROCEDURE prOmronStockAndSalesReport
    @city varchar(100),
    @ERPCode varchar(50),
    @Item varchar(200),
    @fromdate smalldatetime,
    @todate smalldatetime,
    @UOMId int = 1
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @to datetime = DATEADD(day, 1, @todate), @Conv varchar(50) = '1'
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId

    SELECT p.Distributor, i.ERPCode AS [Item Code], i.Item, MAX(m.Rate) * i.Conversion AS Rate,
           SUM(CASE WHEN m.MoveDate < @fromdate THEN m.Bought + m.BoughtFree - m.Sold - m.SoldFree + m.Adjusted ELSE 0 END) / i.Conversion AS OpeningStock,
           SUM(CASE WHEN m.MoveDate >= @fromdate AND m.Bought > 0 THEN m.Bought ELSE 0 END) / i.Conversion AS Purchase,
           SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.BoughtFree ELSE 0 END) / i.Conversion AS PurchaseFreeQty,
           SUM(CASE WHEN m.MoveDate >= @fromdate AND m.Bought < 0 THEN -m.Bought ELSE 0 END) / i.Conversion AS PurchaseReturnQty,
           SUM(CASE WHEN m.MoveDate < @fromdate THEN m.Bought + m.BoughtFree - m.Sold - m.SoldFree + m.Adjusted
                    ELSE m.Bought + m.BoughtFree END) / i.Conversion AS Total,
           SUM(CASE WHEN m.MoveDate >= @fromdate AND m.Sold > 0 THEN m.Sold ELSE 0 END) / i.Conversion AS SalesQty,
           SUM(CASE WHEN m.MoveDate >= @fromdate AND m.Sold < 0 THEN -m.Sold ELSE 0 END) / i.Conversion AS SalesReturnQty,
           SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.SoldFree ELSE 0 END) / i.Conversion AS SalesFreeQty,
           SUM(m.Bought + m.BoughtFree - m.Sold - m.SoldFree + m.Adjusted) / i.Conversion AS ClosingQty,
           SUM(m.Bought + m.BoughtFree - m.Sold - m.SoldFree + m.Adjusted) * MAX(m.Rate) AS ClosingValue
    FROM (SELECT DistributorId, ItemId, VoucherDate AS MoveDate, ISNULL(PurchaseQuantity, 0) AS Bought, ISNULL(FreeQuantity, 0) AS BoughtFree,
                 0 AS Sold, 0 AS SoldFree, 0 AS Adjusted, ISNULL(PriceToStockiest, 0) AS Rate
          FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, 0, ISNULL(SaleQuantity, 0), ISNULL(FreeQuantity, 0), 0, ISNULL(PriceToStockiest, 0) FROM Sales
          UNION ALL
          SELECT DistributorId, ItemId, Date, 0, 0, 0, 0, ISNULL(Stock, 0), ISNULL(Rate, 0) FROM OpeningStock) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    INNER JOIN (SELECT ItemId, ERPCode, Item, CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND BPC > 0 THEN BPC ELSE 1 END AS Conversion
                FROM PItem) i ON i.ItemId = m.ItemId
    WHERE m.MoveDate < @to AND p.Area = @city AND m.ItemId <> ISNULL(p.UnkItemId, '')
      AND (ISNULL(@ERPCode, '') = '' OR p.ERPCode = @ERPCode)
      AND (ISNULL(@Item, '') = '' OR i.Item = @Item)
    GROUP BY p.Distributor, i.ItemId, i.ERPCode, i.Item, i.Conversion
    ORDER BY p.Distributor, i.Item
END
