-- Closing stock quality check, SKU wise (DistributorwiseQualityCheckReport.aspx): for each distributor and item, the
-- stock before @FromDate (OpeningStock's corrections, purchases less sales, free quantities included), what it bought
-- and sold from @FromDate to @ToDate, and the closing stock these leave, counted in unit @UOMId (UOMMaster.ConvToBase
-- 'PITEM.BPC': the item's BPC; otherwise the items' own units). Filters as prPurchaseQualityCheck's. CLOSING ends in
-- '_1' (the page colours the cell) where it is below zero (more sold than there was), else in '_0'. The page passes
-- @Threshold -1 (none), @ReportId 1 and its @ServerKey, which this does not need: its work tables are temporary.
CREATE PROCEDURE prDistClosingStockQualityCheck
    @LoginId varchar(15),
    @DistributorId varchar(8000),
    @ExceptionDist int,
    @BranchId varchar(8000),
    @ExecutiveId varchar(8000),
    @UOMId int,
    @DivisionId varchar(8000),
    @BrandId varchar(8000),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Threshold int,
    @ReportId int,
    @ServerKey varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @From datetime, @To datetime
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))

    SELECT * INTO #Dist FROM fnQualityCheckDistributors(@DistributorId, @ExceptionDist, @BranchId, @ExecutiveId)
    SELECT * INTO #Item FROM fnQualityCheckItems(@Conv, @DivisionId, @BrandId)

    SELECT d.Branch, d.Distributor, i.Item,
           SUM(CASE WHEN m.MoveDate < @From THEN (m.Bought - m.Sold) / i.Units ELSE 0 END) AS Opening,
           SUM(CASE WHEN m.MoveDate >= @From THEN m.Bought / i.Units ELSE 0 END) AS Bought,
           SUM(CASE WHEN m.MoveDate >= @From THEN m.Sold / i.Units ELSE 0 END) AS Sold
    INTO #Qc
    FROM (SELECT DistributorId, ItemId, Date AS MoveDate, ISNULL(Stock, 0) AS Bought, 0 AS Sold FROM OpeningStock
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    INNER JOIN #Dist d ON d.DistributorId = m.DistributorId
    INNER JOIN #Item i ON i.ItemId = m.ItemId
    WHERE m.MoveDate < @To
    GROUP BY d.DistributorId, d.Branch, d.Distributor, i.ItemId, i.Item

    SELECT ROW_NUMBER() OVER (ORDER BY Distributor, Item) AS SRNO, Branch AS BRANCH, Distributor AS DISTRIBUTOR, Item AS ITEM,
           CAST(CAST(Opening AS numeric(18, 2)) AS varchar(30)) + '_0' AS OPENING,
           CAST(CAST(Bought AS numeric(18, 2)) AS varchar(30)) + '_0' AS PURCHASE,
           CAST(CAST(Sold AS numeric(18, 2)) AS varchar(30)) + '_0' AS SALES,
           CAST(CAST(Opening + Bought - Sold AS numeric(18, 2)) AS varchar(30))
               + CASE WHEN Opening + Bought - Sold < 0 THEN '_1' ELSE '_0' END AS CLOSING
    FROM #Qc
    ORDER BY Distributor, Item
    DROP TABLE #Qc
    DROP TABLE #Item
    DROP TABLE #Dist
END
