-- Stock re-order status (DistributorReOrderReport): one row an item of each chosen distributor (@Distributor, ids
-- comma-separated) with its stock as on @AsOnDate (purchases less sales, free quantities included), its average daily
-- sale over the 30 days up to that date, the stock that @StockNorm days of such sales need, and the quantity to order
-- to reach it. @InvoiceTpDate 0 dates sales by invoice (VoucherDate), else by challan date. Without @ShowAllProducts
-- (the check box, sent as a bit: 1, or as text: 'True') only the items to re-order are listed.
CREATE PROCEDURE prDistReOrderLevelReport
    @UserID varchar(15),
    @Distributor varchar(8000),
    @AsOnDate varchar(30),
    @StockNorm varchar(30),
    @UOM varchar(15),
    @ShowAllProducts varchar(10),
    @InvoiceTpDate varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime, @From datetime, @Norm numeric(18, 3)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @AsOnDate))
    SET @From = DATEADD(day, -30, @To)
    SET @Norm = CONVERT(numeric(18, 3), @StockNorm)

    SELECT r.Distributor AS DISTRIBUTOR, r.Item AS ITEM, r.Stock AS [STOCK],
           CAST(r.Sold / 30 AS numeric(18, 2)) AS [AVG DAILY SALE],
           CAST(r.Sold / 30 * @Norm AS numeric(18, 2)) AS [NORM STOCK],
           CAST(CASE WHEN r.Sold / 30 * @Norm > r.Stock THEN r.Sold / 30 * @Norm - r.Stock ELSE 0 END AS numeric(18, 2)) AS [RE-ORDER QTY]
    FROM (SELECT p.Distributor, i.Item,
                 CAST(SUM(m.Purchased - m.Sold) AS numeric(18, 2)) AS Stock,
                 SUM(CASE WHEN m.MoveDate >= @From THEN m.Sold ELSE 0 END) AS Sold
          FROM (SELECT DistributorId, ItemId, VoucherDate AS MoveDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
                UNION ALL
                SELECT DistributorId, ItemId, CASE WHEN @InvoiceTpDate = '0' THEN VoucherDate ELSE ISNULL(ChalanDate, VoucherDate) END, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
          INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
          INNER JOIN PItem i ON i.ItemId = m.ItemId
          WHERE m.MoveDate < @To AND CHARINDEX(',' + m.DistributorId + ',', ',' + @Distributor + ',') > 0
          GROUP BY p.DistributorId, p.Distributor, i.ItemId, i.Item) r
    WHERE @ShowAllProducts IN ('1', 'True') OR r.Sold / 30 * @Norm > r.Stock
    ORDER BY r.Distributor, r.Item
END
