-- 137's Depletion Report (SelsalixDepletionReport): what the distributors sold to their outlets between two dates, one
-- row a distributor, outlet and item, the quantity sold (with @IncludePromotion the free quantity as well) and its
-- value at the price to the stockist. @SalesDataFor: '1' own products (PItem), '2' own and competition products,
-- '3' competition products (PItemCompetition). @AreaId (empty: every area) keeps the distributors of that area or below.
CREATE PROCEDURE prSelsalixDepletion
    @UserId varchar(15),
    @AreaId varchar(15) = '',
    @FromDate varchar(30),
    @ToDate varchar(30),
    @IncludePromotion varchar(5) = 'False',
    @SalesDataFor varchar(2) = '1'
AS
BEGIN
    SET NOCOUNT ON
    SET @AreaId = ISNULL(@AreaId, '')
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    DECLARE @Promotion int = CASE WHEN @IncludePromotion IN ('1', 'True') THEN 1 ELSE 0 END

    SELECT ItemId, Item, Brand INTO #Items FROM PItem WHERE @SalesDataFor IN ('1', '2')
    INSERT INTO #Items (ItemId, Item, Brand)
    SELECT ItemId, Item, Brand FROM PItemCompetition WHERE @SalesDataFor IN ('2', '3')

    SELECT d.Distributor, s.CustomerId AS [Outlet Code], c.Party AS Outlet, i.Item, i.Brand,
           SUM(ISNULL(s.SaleQuantity, 0) + @Promotion * ISNULL(s.FreeQuantity, 0)) AS Quantity,
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS decimal(18,2)) AS Value
    FROM Sales s
    INNER JOIN #Items i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (@AreaId = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))
    GROUP BY d.Distributor, s.CustomerId, c.Party, i.Item, i.Brand
    ORDER BY d.Distributor, c.Party, i.Item
END
