-- Purchase quality check (DistributorwiseQualityCheckReport.aspx): what each distributor bought (Purchases, free
-- quantities left out) last month against its monthly average over the three months before, counted in unit @UOMId
-- (UOMMaster.ConvToBase 'PITEM.BPC': the item's BPC; otherwise the items' own units). @ReportId 1: a row a distributor
-- (average wise); 2: a row a distributor and item (SKU wise). Filters are comma-separated ids, '' for all:
-- @DistributorId (@ExceptionDist 1: all but these), @BranchId, @ExecutiveId (DistributorDivisionSalesman), @DivisionId,
-- @BrandId. LAST MONTH ends in '_1' (the page colours the cell) where it differs from the average by more than
-- @Threshold percent, else in '_0'; it is empty (coloured too) where nothing was bought last month.
CREATE PROCEDURE prPurchaseQualityCheck
    @LoginId varchar(15),
    @DistributorId varchar(8000),
    @ExceptionDist int,
    @BranchId varchar(8000),
    @ExecutiveId varchar(8000),
    @UOMId int,
    @DivisionId varchar(8000),
    @BrandId varchar(8000),
    @Threshold int,
    @ReportId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @To datetime, @Last datetime, @From datetime
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId
    SET @To = DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()), 0)
    SET @Last = DATEADD(MONTH, -1, @To)
    SET @From = DATEADD(MONTH, -4, @To)

    SELECT * INTO #Dist FROM fnQualityCheckDistributors(@DistributorId, @ExceptionDist, @BranchId, @ExecutiveId)
    SELECT * INTO #Item FROM fnQualityCheckItems(@Conv, @DivisionId, @BrandId)

    SELECT d.Branch, d.Distributor, CASE WHEN @ReportId = 2 THEN i.Item ELSE '' END AS Item,
           SUM(CASE WHEN p.VoucherDate < @Last THEN p.PurchaseQuantity / i.Units ELSE 0 END) / 3 AS Average,
           SUM(CASE WHEN p.VoucherDate >= @Last THEN p.PurchaseQuantity / i.Units END) AS LastMonth
    INTO #Qc
    FROM Purchases p
    INNER JOIN #Dist d ON d.DistributorId = p.DistributorId
    INNER JOIN #Item i ON i.ItemId = p.ItemId
    WHERE p.VoucherDate >= @From AND p.VoucherDate < @To
    GROUP BY d.DistributorId, d.Branch, d.Distributor, CASE WHEN @ReportId = 2 THEN i.Item ELSE '' END

    SELECT ROW_NUMBER() OVER (ORDER BY Distributor, Item) AS SRNO, Branch, Distributor, Item,
           CAST(CAST(Average AS numeric(18, 2)) AS varchar(30)) AS Average,
           CAST(CAST(LastMonth AS numeric(18, 2)) AS varchar(30))
               + CASE WHEN Average = 0 OR ABS(LastMonth - Average) * 100 > @Threshold * Average THEN '_1' ELSE '_0' END AS LastMonth
    INTO #Out FROM #Qc
    IF @ReportId = 2
        SELECT SRNO, Branch AS BRANCH, Distributor AS DISTRIBUTOR, Item AS ITEM, Average AS [3 MONTHS AVERAGE], LastMonth AS [LAST MONTH] FROM #Out ORDER BY SRNO
    ELSE
        SELECT SRNO, Branch AS BRANCH, Distributor AS DISTRIBUTOR, Average AS [3 MONTHS AVERAGE], LastMonth AS [LAST MONTH] FROM #Out ORDER BY SRNO
    DROP TABLE #Out
    DROP TABLE #Qc
    DROP TABLE #Item
    DROP TABLE #Dist
END
