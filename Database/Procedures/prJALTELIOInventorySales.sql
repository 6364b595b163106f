-- Inventory rolling (127's JALTELIOInventorySales), written from its page: one row an item of each distributor
-- (@DistributorId; '' for every distributor of the user's areas) in the division @DivisionId ('' for all): its stock
-- before @FromDate (OPENING), its purchases and sales from @FromDate to @ToDate, and its stock at the end (CLOSING),
-- free quantities included. @ValueOrQty '1' gives quantities; '0' gives values, each purchase and sale at its
-- PriceToStockiest. @ItemClassificationId (the session's division choice, '' after log in) is accepted as the page
-- passes it.
CREATE PROCEDURE prJALTELIOInventorySales
    @UserId varchar(15),
    @ItemClassificationId varchar(100),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @ValueOrQty varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT r.Distributor AS DISTRIBUTOR, r.Division AS SEGMENT, r.Item AS ITEM,
           CAST(r.Opening AS numeric(18, 2)) AS OPENING, CAST(r.Purchased AS numeric(18, 2)) AS PURCHASE,
           CAST(r.Sold AS numeric(18, 2)) AS SALES, CAST(r.Opening + r.Purchased - r.Sold AS numeric(18, 2)) AS CLOSING
    FROM (SELECT p.Distributor, i.Division, i.Item,
                 SUM(CASE WHEN m.MoveDate < @From THEN m.Purchased - m.Sold ELSE 0 END) AS Opening,
                 SUM(CASE WHEN m.MoveDate >= @From THEN m.Purchased ELSE 0 END) AS Purchased,
                 SUM(CASE WHEN m.MoveDate >= @From THEN m.Sold ELSE 0 END) AS Sold
          FROM (SELECT DistributorId, ItemId, VoucherDate AS MoveDate,
                       (ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0)) * CASE WHEN @ValueOrQty = '1' THEN 1 ELSE ISNULL(PriceToStockiest, 0) END AS Purchased,
                       0 AS Sold
                FROM Purchases
                UNION ALL
                SELECT DistributorId, ItemId, VoucherDate, 0,
                       (ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0)) * CASE WHEN @ValueOrQty = '1' THEN 1 ELSE ISNULL(PriceToStockiest, 0) END
                FROM Sales) m
          INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
          INNER JOIN PItem i ON i.ItemId = m.ItemId
          WHERE m.MoveDate < @To
            AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
            AND ((@DistributorId <> '' AND p.DistributorId = @DistributorId)
                 OR (@DistributorId = '' AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u
                                                          WHERE u.UserId = @UserId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')))
          GROUP BY p.DistributorId, p.Distributor, i.Division, i.ItemId, i.Item) r
    ORDER BY r.Distributor, r.Division, r.Item
END
