-- The Omron stock and sales dashboard's items (125's OmronStockSalesDashboard, a distributor's link): for each item the
-- distributor (by its ERP code) bought, sold or corrected up to @todate, its stock and sales in quantity over the period
-- @fromdate to @todate: opening stock, purchases, sales, corrections (OpeningStock, Adjustment) and closing stock, free
-- quantities included, as prOmronStockAndSalesDistCodeWise values them. @UOMId is the unit (UOMMaster.ConvToBase:
-- 'PITEM.BPC' the item's BPC, else the item's own unit).
CREATE PROCEDURE prOmronStockAndSalesDistCodeWiseItemWise
    @ERPCode varchar(50),
    @fromdate smalldatetime,
    @todate smalldatetime,
    @UOMId int = 1
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @to datetime = DATEADD(day, 1, @todate), @Conv varchar(50) = '1'
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId

    SELECT i.ERPCode AS [Item Code], i.Item,
           SUM(CASE WHEN m.MoveDate < @fromdate THEN m.Purchased - m.Sold + m.Adjusted ELSE 0 END) / i.Conversion AS [Opening Qty],
           SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.Purchased ELSE 0 END) / i.Conversion AS [Purchase Qty],
           SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.Sold ELSE 0 END) / i.Conversion AS [Sales Qty],
           SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.Adjusted ELSE 0 END) / i.Conversion AS Adjustment,
           SUM(m.Purchased - m.Sold + m.Adjusted) / i.Conversion AS [Closing Qty]
    FROM (SELECT DistributorId, ItemId, VoucherDate AS MoveDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold, 0 AS Adjusted
          FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Sales
          UNION ALL
          SELECT DistributorId, ItemId, Date, 0, 0, ISNULL(Stock, 0) FROM OpeningStock) m
    INNER JOIN (SELECT ItemId, ERPCode, Item, CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND BPC > 0 THEN BPC ELSE 1 END AS Conversion
                FROM PItem) i ON i.ItemId = m.ItemId
    WHERE m.MoveDate < @to AND m.DistributorId IN (SELECT DistributorId FROM PDistributor WHERE ERPCode = @ERPCode)
    GROUP BY i.ItemId, i.ERPCode, i.Item, i.Conversion
    ORDER BY i.Item
END
