-- Supplier Wise Stock And Sales Report (213's SupplierwiseStocknSalesReport): for each distributor under @UserAreaID
-- ('' all) and each supplier, the stock before @FromDate (OpeningStock's corrections, purchases less sales, free
-- quantities included), what it bought and sold from @FromDate to @ToDate, and the closing stock these leave. An item's
-- moves at a distributor count under the supplier of its latest purchase there up to @ToDate (PSupplier; items never
-- bought come under an empty supplier). @Distributor is the chosen distributors' ids as the page quotes them
-- ('''D1'',''D2'''; '' all). @UOM is a UOMMaster Id whose ConvToBase 'PITEM.BPC' counts in the item's BPC; '0' (the
-- reporting unit) and other units count in the items' own units.
CREATE PROCEDURE prSupplierStockAndSales
    @UserAreaID varchar(15),
    @UOM varchar(15),
    @Distributor varchar(8000),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @From datetime, @To datetime
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE CAST(Id AS varchar(15)) = @UOM
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @UserAreaID = ISNULL(@UserAreaID, '')
    SET @Distributor = ISNULL(@Distributor, '')

    SELECT p.DistributorId, p.ItemId, MAX(p.SupplierId) AS SupplierId
    INTO #Supplier
    FROM Purchases p
    WHERE p.VoucherDate = (SELECT MAX(l.VoucherDate) FROM Purchases l
                           WHERE l.DistributorId = p.DistributorId AND l.ItemId = p.ItemId AND l.VoucherDate < @To)
    GROUP BY p.DistributorId, p.ItemId

    SELECT d.Distributor AS DISTRIBUTOR, ISNULL(s.Supplier, '') AS SUPPLIER,
           CAST(SUM(CASE WHEN m.MoveDate < @From THEN (m.Bought - m.Sold) / i.Units ELSE 0 END) AS numeric(18, 2)) AS [OPENING STOCK],
           CAST(SUM(CASE WHEN m.MoveDate >= @From THEN m.Bought / i.Units ELSE 0 END) AS numeric(18, 2)) AS PURCHASES,
           CAST(SUM(CASE WHEN m.MoveDate >= @From THEN m.Sold / i.Units ELSE 0 END) AS numeric(18, 2)) AS SALES,
           CAST(SUM((m.Bought - m.Sold) / i.Units) AS numeric(18, 2)) AS [CLOSING STOCK]
    FROM (SELECT DistributorId, ItemId, Date AS MoveDate, ISNULL(Stock, 0) AS Bought, 0 AS Sold FROM OpeningStock
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor d ON d.DistributorId = m.DistributorId
    INNER JOIN (SELECT ItemId, CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND BPC > 0 THEN BPC ELSE 1 END AS Units FROM PItem) i ON i.ItemId = m.ItemId
    LEFT JOIN #Supplier ds ON ds.DistributorId = m.DistributorId AND ds.ItemId = m.ItemId
    LEFT JOIN PSupplier s ON s.SupplierId = ds.SupplierId
    WHERE m.MoveDate < @To
      AND (@Distributor = '' OR CHARINDEX('''' + d.DistributorId + '''', @Distributor) > 0)
      AND (@UserAreaID = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @UserAreaID + '%'))
    GROUP BY d.DistributorId, d.Distributor, ISNULL(s.Supplier, '')
    ORDER BY d.Distributor, ISNULL(s.Supplier, '')
    DROP TABLE #Supplier
END
