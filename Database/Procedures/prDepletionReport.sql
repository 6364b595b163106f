-- Depletion report: what the distributors sold to their outlets between two dates, one row a distributor, outlet and
-- item (with @IncludeInvoiceDetails, one a bill: its number and date too), the quantity sold (with @IncludePromotion
-- the free quantity as well) and its value at the price to the stockist. @SalesDataFor: '1' own products (PItem),
-- '2' own and competition products, '3' competition products (PItemCompetition). @AreaId (empty: every area) keeps the
-- distributors of that area or below it. The id lists (comma separated, as the page's lists give them, cast to int;
-- NULL: all) keep the flavours, customer classes, divisions, brands, customer segments and distributors chosen.
CREATE PROCEDURE prDepletionReport
    @UserId varchar(15),
    @AreaId varchar(15) = '',
    @FromDate varchar(30),
    @ToDate varchar(30),
    @IncludePromotion varchar(5) = 'False',
    @SalesDataFor varchar(2) = '1',
    @IncludeInvoiceDetails varchar(5) = 'False',
    @FlavourIds varchar(max) = NULL,
    @CustomerClassIds varchar(max) = NULL,
    @CustomerClass2Ids varchar(max) = NULL,
    @DivisionIds varchar(max) = NULL,
    @BrandIds varchar(max) = NULL,
    @CustomerSegmentIds varchar(max) = NULL,
    @DistributorIds varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @AreaId = ISNULL(@AreaId, '')
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    DECLARE @Promotion int = CASE WHEN @IncludePromotion IN ('1', 'True') THEN 1 ELSE 0 END

    SELECT ItemId, Item, BrandId, Brand, DivisionId, FlavourId INTO #Items FROM PItem WHERE @SalesDataFor IN ('1', '2')
    INSERT INTO #Items (ItemId, Item, BrandId, Brand, DivisionId, FlavourId)
    SELECT ItemId, Item, BrandId, Brand, DivisionId, FlavourId FROM PItemCompetition WHERE @SalesDataFor IN ('2', '3')

    SELECT d.Distributor, s.VoucherNumber, s.VoucherDate, c.CustomerId, c.Party, i.Item, i.Brand,
           ISNULL(s.SaleQuantity, 0) + @Promotion * ISNULL(s.FreeQuantity, 0) AS Quantity,
           ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS Value
    INTO #Depletion
    FROM Sales s
    INNER JOIN #Items i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (@AreaId = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))
      AND (@FlavourIds IS NULL OR ',' + @FlavourIds + ',' LIKE '%,' + CAST(CAST(i.FlavourId AS int) AS varchar(12)) + ',%')
      AND (@CustomerClassIds IS NULL OR ',' + @CustomerClassIds + ',' LIKE '%,' + CAST(CAST(c.CustomerClassId AS int) AS varchar(12)) + ',%')
      AND (@CustomerClass2Ids IS NULL OR ',' + @CustomerClass2Ids + ',' LIKE '%,' + CAST(CAST(c.CustomerClass2Id AS int) AS varchar(12)) + ',%')
      AND (@DivisionIds IS NULL OR ',' + @DivisionIds + ',' LIKE '%,' + CAST(CAST(i.DivisionId AS int) AS varchar(12)) + ',%')
      AND (@BrandIds IS NULL OR ',' + @BrandIds + ',' LIKE '%,' + CAST(CAST(i.BrandId AS int) AS varchar(12)) + ',%')
      AND (@CustomerSegmentIds IS NULL OR ',' + @CustomerSegmentIds + ',' LIKE '%,' + CAST(CAST(c.CustomerSegmentId AS int) AS varchar(12)) + ',%')
      AND (@DistributorIds IS NULL OR ',' + @DistributorIds + ',' LIKE '%,' + CAST(CAST(d.DistributorId AS int) AS varchar(12)) + ',%')

    IF @IncludeInvoiceDetails IN ('1', 'True')
        SELECT Distributor, VoucherNumber AS [Invoice No], CONVERT(varchar(11), VoucherDate, 106) AS [Invoice Date],
               CustomerId AS [Outlet Code], Party AS Outlet, Item, Brand, SUM(Quantity) AS Quantity, CAST(SUM(Value) AS decimal(18,2)) AS Value
        FROM #Depletion
        GROUP BY Distributor, VoucherNumber, VoucherDate, CustomerId, Party, Item, Brand
        ORDER BY Distributor, VoucherDate, VoucherNumber, Party, Item
    ELSE
        SELECT Distributor, CustomerId AS [Outlet Code], Party AS Outlet, Item, Brand, SUM(Quantity) AS Quantity, CAST(SUM(Value) AS decimal(18,2)) AS Value
        FROM #Depletion
        GROUP BY Distributor, CustomerId, Party, Item, Brand
        ORDER BY Distributor, Party, Item

    DROP TABLE #Depletion
    DROP TABLE #Items
END
