-- Primary vs secondary quality check, SKU wise (DistributorwiseQualityCheckReport.aspx): for each distributor and item,
-- its primary from @FromDate to @ToDate (@ReportId 1: the company's dispatches, CompanyPurchases; 2: the purchases the
-- distributor sent, Purchases) against its secondary (Sales), free quantities left out, counted in unit @UOMId
-- (UOMMaster.ConvToBase 'PITEM.BPC': the item's BPC; otherwise the items' own units). Filters as prPurchaseQualityCheck's.
-- SECONDARY ends in '_1' (the page colours the cell) where it differs from the primary by more than @Threshold percent
-- of it, else in '_0'.
CREATE PROCEDURE prPrimaryVsSecondryQualityCheck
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
    @ReportId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @From datetime, @To datetime
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))

    SELECT * INTO #Dist FROM fnQualityCheckDistributors(@DistributorId, @ExceptionDist, @BranchId, @ExecutiveId)
    SELECT * INTO #Item FROM fnQualityCheckItems(@Conv, @DivisionId, @BrandId)

    SELECT d.Branch, d.Distributor, i.Item, SUM(m.Pri / i.Units) AS Pri, SUM(m.Sec / i.Units) AS Sec
    INTO #Qc
    FROM (SELECT DistributorId, ItemId, VoucherDate, PurchaseQuantity AS Pri, 0 AS Sec FROM CompanyPurchases WHERE @ReportId = 1
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, PurchaseQuantity, 0 FROM Purchases WHERE @ReportId = 2
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, SaleQuantity FROM Sales) m
    INNER JOIN #Dist d ON d.DistributorId = m.DistributorId
    INNER JOIN #Item i ON i.ItemId = m.ItemId
    WHERE m.VoucherDate >= @From AND m.VoucherDate < @To
    GROUP BY d.DistributorId, d.Branch, d.Distributor, i.ItemId, i.Item

    SELECT ROW_NUMBER() OVER (ORDER BY Distributor, Item) AS SRNO, Branch AS BRANCH, Distributor AS DISTRIBUTOR, Item AS ITEM,
           CAST(CAST(Pri AS numeric(18, 2)) AS varchar(30)) AS [PRIMARY],
           CAST(CAST(Sec AS numeric(18, 2)) AS varchar(30))
               + CASE WHEN Pri = 0 OR ABS(Sec - Pri) * 100 > @Threshold * Pri THEN '_1' ELSE '_0' END AS SECONDARY
    FROM #Qc
    ORDER BY Distributor, Item
    DROP TABLE #Qc
    DROP TABLE #Item
    DROP TABLE #Dist
END
