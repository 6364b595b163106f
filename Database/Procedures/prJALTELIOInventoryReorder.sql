-- Inventory position in days and re-order level (099's JALTELIOInventoryReorder), written from its page: one row an
-- item of each distributor (@Distributor, a DistributorId; '' for every distributor of the user's areas) in the
-- division @DivisionId ('' for all), with its stock as on @Date (purchases less sales, free quantities included),
-- its average daily sale over the 30 days up to that date, the days that stock lasts at that rate, the re-order
-- level (the distributor's StockNorm days of sales) and the quantity to order to reach it. @ItemClassificationId
-- (the session's division choice, '' after log in) is accepted as the page passes it.
CREATE PROCEDURE prJALTELIOInventoryReorder
    @UserId varchar(15),
    @ItemClassificationId varchar(100),
    @Distributor varchar(15),
    @DivisionId varchar(15),
    @Date varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime, @From datetime
    SET @To = DATEADD(day, 1, CONVERT(datetime, @Date))
    SET @From = DATEADD(day, -30, @To)

    SELECT r.Distributor AS DISTRIBUTOR, r.Division AS SEGMENT, r.Item AS ITEM, r.Stock AS STOCK,
           CAST(r.Sold / 30 AS numeric(18, 2)) AS [AVG DAILY SALE],
           CAST(CASE WHEN r.Sold > 0 THEN r.Stock * 30 / r.Sold ELSE 0 END AS numeric(18, 1)) AS [INVENTORY DAYS],
           CAST(r.Sold / 30 * r.Norm AS numeric(18, 2)) AS [REORDER LEVEL],
           CAST(CASE WHEN r.Sold / 30 * r.Norm > r.Stock THEN r.Sold / 30 * r.Norm - r.Stock ELSE 0 END AS numeric(18, 2)) AS [REORDER QTY]
    FROM (SELECT p.Distributor, i.Division, i.Item, ISNULL(p.StockNorm, 0) AS Norm,
                 CAST(SUM(m.Purchased - m.Sold) AS numeric(18, 2)) AS Stock,
                 SUM(CASE WHEN m.MoveDate >= @From THEN m.Sold ELSE 0 END) AS Sold
          FROM (SELECT DistributorId, ItemId, VoucherDate AS MoveDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
                UNION ALL
                SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
          INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
          INNER JOIN PItem i ON i.ItemId = m.ItemId
          WHERE m.MoveDate < @To
            AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
            AND ((@Distributor <> '' AND p.DistributorId = @Distributor)
                 OR (@Distributor = '' AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u
                                                        WHERE u.UserId = @UserId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')))
          GROUP BY p.DistributorId, p.Distributor, p.StockNorm, i.Division, i.ItemId, i.Item) r
    ORDER BY r.Distributor, r.Division, r.Item
END
