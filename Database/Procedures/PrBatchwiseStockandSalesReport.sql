-- Batch wise stock and sales: for each distributor in the user's areas (the distributors the page lists), each
-- item and each batch, the stock at @FromDate (purchases less sales before it), the purchases and sales between
-- @FromDate and @ToDate, and the closing stock. A batch is known by its expiry date, the batch mark that both
-- Purchases and Sales carry. NULL distributor, brand or item leaves that level open.
CREATE PROCEDURE PrBatchwiseStockandSalesReport
    @UserId varchar(15),
    @DistributorId varchar(15) = NULL,
    @BrandId varchar(15) = NULL,
    @ItemId varchar(15) = NULL,
    @FromDate nvarchar(30),
    @ToDate nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT p.Distributor, i.Brand, i.ERPCode AS [Item Code], i.Item,
           CONVERT(varchar(11), m.ExpiryDate, 106) AS [Batch Expiry],
           SUM(CASE WHEN m.VoucherDate < @From THEN m.Purchased - m.Sold ELSE 0 END) AS [Opening Stock],
           SUM(CASE WHEN m.VoucherDate >= @From THEN m.Purchased ELSE 0 END) AS Purchase,
           SUM(CASE WHEN m.VoucherDate >= @From THEN m.Sold ELSE 0 END) AS Sales,
           SUM(m.Purchased - m.Sold) AS [Closing Stock]
    FROM (SELECT DistributorId, ItemId, ExpiryDate, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, ExpiryDate, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    INNER JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.VoucherDate < @To
      AND p.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                       WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%')
      AND (@DistributorId IS NULL OR m.DistributorId = @DistributorId)
      AND (@BrandId IS NULL OR i.BrandId = @BrandId)
      AND (@ItemId IS NULL OR m.ItemId = @ItemId)
    GROUP BY p.Distributor, i.Brand, i.ERPCode, i.Item, m.ExpiryDate
    HAVING SUM(CASE WHEN m.VoucherDate < @From THEN m.Purchased - m.Sold ELSE 0 END) <> 0
        OR SUM(CASE WHEN m.VoucherDate >= @From THEN m.Purchased + m.Sold ELSE 0 END) <> 0
    ORDER BY p.Distributor, i.Brand, i.Item, m.ExpiryDate
END
