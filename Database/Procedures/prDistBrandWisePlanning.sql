-- Packwise sales planning (286's PackwiseSalesPlanning): for each distributor of the area @AreaId (or any area under
-- it, AreaParentList; @DistributorId narrows it to one, '' all) and each brand (@BrandId, '' all), the sales of the
-- @NoOfDays days up to @ToDate, their daily average, the stock on @ToDate (OpeningStock corrections and purchases,
-- free quantities included, less sales), the stock that the norm asks for (@StockNorms days of the average sale) and
-- the quantity to plan (that norm less the stock, none below nought). A brand's row (PACK empty) totals its packs;
-- each pack's row follows it, marked 100 in LVL (the screen hides them until the brand is opened).
CREATE PROCEDURE prDistBrandWisePlanning
    @UserId varchar(15),
    @ToDate varchar(30),
    @StockNorms varchar(10),
    @NoOfDays varchar(10),
    @AreaId varchar(15),
    @DistributorId varchar(15) = '',
    @BrandId varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime, @From datetime, @Days numeric(18, 3), @Norm numeric(18, 3)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @Days = CAST(@NoOfDays AS numeric(18, 3))
    SET @Norm = CAST(@StockNorms AS numeric(18, 3))
    SET @From = DATEADD(day, -CAST(@Days AS int), @To)

    SELECT d.DistributorId, d.Distributor, i.BrandId, i.Brand, i.ItemId, i.Item,
           CAST(ISNULL(SUM(m.Sold), 0) AS numeric(18, 3)) AS Sale, CAST(ISNULL(SUM(m.Stock), 0) AS numeric(18, 3)) AS Stock
    INTO #PackRows
    FROM PDistributor d
    INNER JOIN (SELECT DistributorId, ItemId, ISNULL(Stock, 0) AS Stock, 0 AS Sold FROM OpeningStock WHERE Date < @To
                UNION ALL
                SELECT DistributorId, ItemId, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Purchases WHERE VoucherDate < @To
                UNION ALL
                SELECT DistributorId, ItemId, -(ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0)),
                       CASE WHEN VoucherDate >= @From THEN ISNULL(SaleQuantity, 0) ELSE 0 END FROM Sales WHERE VoucherDate < @To) m
        ON m.DistributorId = d.DistributorId
    INNER JOIN PItem i ON i.ItemId = m.ItemId
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%')
      AND (ISNULL(@DistributorId, '') = '' OR d.DistributorId = @DistributorId)
      AND (ISNULL(@BrandId, '') = '' OR i.BrandId = @BrandId)
    GROUP BY d.DistributorId, d.Distributor, i.BrandId, i.Brand, i.ItemId, i.Item
    HAVING SUM(m.Sold) <> 0 OR SUM(m.Stock) <> 0

    SELECT Distributor AS DISTRIBUTOR, '' AS EXPAND, Brand AS BRAND, '' AS PACK, '' AS LVL, DistributorId, BrandId, 0 AS Seq, '' AS Item,
           SUM(Sale) AS Sale, SUM(Stock) AS Stock
    INTO #Plan
    FROM #PackRows
    GROUP BY DistributorId, Distributor, BrandId, Brand
    INSERT INTO #Plan (DISTRIBUTOR, EXPAND, BRAND, PACK, LVL, DistributorId, BrandId, Seq, Item, Sale, Stock)
    SELECT Distributor, '', Brand, Item, '100', DistributorId, BrandId, 1, Item, Sale, Stock FROM #PackRows

    SELECT DISTRIBUTOR, EXPAND, BRAND, PACK, LVL,
           CAST(Sale AS numeric(18, 2)) AS SALE,
           CAST(Sale / @Days AS numeric(18, 2)) AS [AVG DAILY SALE],
           CAST(Stock AS numeric(18, 2)) AS STOCK,
           CAST(Sale / @Days * @Norm AS numeric(18, 2)) AS [NORM STOCK],
           CAST(CASE WHEN Sale / @Days * @Norm > Stock THEN Sale / @Days * @Norm - Stock ELSE 0 END AS numeric(18, 2)) AS PLANNING
    FROM #Plan
    ORDER BY DISTRIBUTOR, DistributorId, BRAND, BrandId, Seq, Item

    DROP TABLE #Plan
    DROP TABLE #PackRows
END
