-- Daily Stock And Sales (DailyStockAndSales.aspx): a distributor's (@Distributor, DistributorMaster.Id) stock of each
-- item day by day from @FromDate to @ToDate ('yyyy-MM-dd'): the opening stock, that day's purchases and sales (free
-- quantities included) and the closing stock. Stock counts the opening-stock corrections (OpeningStock), purchases
-- and sales up to the day. @Brand and @ItemSize are the chosen SubGroupMaster aliases as the page joins them
-- ('''A'',''B'''; '' for all). Items with no movement up to @ToDate are left out.
CREATE PROCEDURE prDailyStockAndSales
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Distributor varchar(15),
    @Brand varchar(4000) = '',
    @ItemSize varchar(4000) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT m.ItemId, CONVERT(date, m.MoveDate) AS MoveDate, m.Opening, m.Purchased, m.Sold
    INTO #Moves
    FROM (SELECT ItemId, Date AS MoveDate, ISNULL(Stock, 0) AS Opening, 0 AS Purchased, 0 AS Sold FROM OpeningStock
              WHERE DistributorId = @Distributor
          UNION ALL
          SELECT ItemId, VoucherDate, 0, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Purchases
              WHERE DistributorId = @Distributor
          UNION ALL
          SELECT ItemId, VoucherDate, 0, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales
              WHERE DistributorId = @Distributor) m
    JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.MoveDate < @To
      AND (@Brand = '' OR i.BrandId IN (SELECT Id FROM SubGroupMaster WHERE GroupId = 'brand' AND CHARINDEX('''' + Alias + '''', @Brand) > 0))
      AND (@ItemSize = '' OR i.ItemSizeId IN (SELECT Id FROM SubGroupMaster WHERE GroupId = 'itemsize' AND CHARINDEX('''' + Alias + '''', @ItemSize) > 0))

    SELECT REPLACE(CONVERT(varchar(11), d.Date, 106), ' ', '-') AS [Date], i.Item,
           CAST(ISNULL((SELECT SUM(o.Opening + o.Purchased - o.Sold) FROM #Moves o WHERE o.ItemId = i.ItemId AND o.MoveDate < CONVERT(date, d.Date)), 0) AS numeric(18, 3)) AS [Opening Stock],
           CAST(ISNULL((SELECT SUM(o.Purchased) FROM #Moves o WHERE o.ItemId = i.ItemId AND o.MoveDate = CONVERT(date, d.Date)), 0) AS numeric(18, 3)) AS [Purchases],
           CAST(ISNULL((SELECT SUM(o.Sold) FROM #Moves o WHERE o.ItemId = i.ItemId AND o.MoveDate = CONVERT(date, d.Date)), 0) AS numeric(18, 3)) AS [Sales],
           CAST(ISNULL((SELECT SUM(o.Opening + o.Purchased - o.Sold) FROM #Moves o WHERE o.ItemId = i.ItemId AND o.MoveDate <= CONVERT(date, d.Date)), 0) AS numeric(18, 3)) AS [Closing Stock]
    FROM PDate d
    CROSS JOIN PItem i
    WHERE d.Date >= @From AND d.Date < @To
      AND i.ItemId IN (SELECT ItemId FROM #Moves)
    ORDER BY d.Date, i.Item
    DROP TABLE #Moves
END
