-- A salesman's targets against his achievement from @FromDate to @ToDate (yyyy-MM-dd), as
-- SelsalixMiniSalesmanTargetVsAchievementReport asks for them, in two tables: first brand by brand (his SalesmanTarget
-- of the period's months, PDate's FYear and Month, against the sales of his items' brands), then market by market,
-- each of his customers (CustomerDivisionSalesman) with its CustomerTarget of those months against its sales.
-- Achievement: the sales (Sales) of the customers allotted to him, in the period. @StateId and @CityId take the
-- customers of that area or any area under it (AreaParentList), @CustomerClassId those of the class; empty: all.
-- Ach %: the achievement as a percentage of the target (empty where there is no target).
CREATE PROCEDURE prTargetVsAchivementSelsalixMiniSalesmanWise
    @SalesmanId varchar(15), @StateId varchar(15), @CityId varchar(15), @CustomerClassId varchar(15),
    @FromDate nvarchar(30), @ToDate nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT DISTINCT FYear, Month INTO #TvaMonths FROM PDate WHERE Date >= @From AND Date < @To

    SELECT DISTINCT c.CustomerId, c.Party, c.CustomerClass
    INTO #TvaCustomers
    FROM PCustomer c
    INNER JOIN CustomerDivisionSalesman cds ON cds.CustomerId = c.CustomerId
    WHERE cds.UserId = @SalesmanId
      AND (ISNULL(@CustomerClassId, '') = '' OR c.CustomerClassId = @CustomerClassId)
      AND (ISNULL(@StateId, '') = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @StateId + '%'))
      AND (ISNULL(@CityId, '') = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @CityId + '%'))

    SELECT s.CustomerId, i.Brand, ISNULL(s.SaleQuantity, 0) AS Quantity
    INTO #TvaSales
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND s.CustomerId IN (SELECT CustomerId FROM #TvaCustomers)

    SELECT i.Brand, CAST(ISNULL(t.Quantity, 0) AS numeric(18, 2)) AS Target, CAST(0 AS numeric(18, 2)) AS Achievement
    INTO #TvaBrands
    FROM SalesmanTarget t
    INNER JOIN PItem i ON i.ItemId = t.ItemId
    INNER JOIN #TvaMonths m ON m.FYear = t.Year AND m.Month = t.Month
    WHERE t.UserId = @SalesmanId

    INSERT INTO #TvaBrands (Brand, Target, Achievement)
    SELECT Brand, 0, Quantity FROM #TvaSales

    SELECT Brand, SUM(Target) AS Target, SUM(Achievement) AS Achievement,
           CASE WHEN SUM(Target) <> 0 THEN CAST(ROUND(100.0 * SUM(Achievement) / SUM(Target), 2) AS numeric(18, 2)) END AS [Ach %]
    FROM #TvaBrands
    GROUP BY Brand
    ORDER BY Brand

    SELECT c.Party AS Market, c.CustomerClass AS [Customer Class],
           CAST(ISNULL((SELECT SUM(t.Quantity) FROM CustomerTarget t INNER JOIN #TvaMonths m ON m.FYear = t.Year AND m.Month = t.Month WHERE t.CustomerId = c.CustomerId), 0) AS numeric(18, 2)) AS Target,
           CAST(ISNULL((SELECT SUM(s.Quantity) FROM #TvaSales s WHERE s.CustomerId = c.CustomerId), 0) AS numeric(18, 2)) AS Achievement
    INTO #TvaMarkets
    FROM #TvaCustomers c

    SELECT Market, [Customer Class], Target, Achievement,
           CASE WHEN Target <> 0 THEN CAST(ROUND(100.0 * Achievement / Target, 2) AS numeric(18, 2)) END AS [Ach %]
    FROM #TvaMarkets
    WHERE Target <> 0 OR Achievement <> 0
    ORDER BY Market

    DROP TABLE #TvaMarkets
    DROP TABLE #TvaBrands
    DROP TABLE #TvaSales
    DROP TABLE #TvaCustomers
    DROP TABLE #TvaMonths
END
