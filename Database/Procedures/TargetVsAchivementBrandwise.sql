-- Target against achievement of a salesman (and the users below him), brand by brand, between @FromDate and @ToDate
-- (TargetVsAchivementBrandwise.aspx). Target: his SalesmanTarget of each month (of its financial year) that has a
-- day in the dates. Achievement: the sales (Sales) of his customers (fnGetCustomersOfUser) in the item's division
-- between the dates. ACH% the achievement as a percentage of the target; the last row, GRANDTOTAL, totals every brand.
CREATE PROCEDURE TargetVsAchivementBrandwise
    @Salesman varchar(15),
    @FromDate nvarchar(30),
    @ToDate nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT i.BrandId, i.Brand, CAST(ISNULL(t.Quantity, 0) AS numeric(18, 3)) AS Tgt, CAST(0 AS numeric(18, 3)) AS Ach
    INTO #TvbRows
    FROM SalesmanTarget t
    INNER JOIN PItem i ON i.ItemId = t.ItemId
    WHERE t.UserId IN (SELECT UserCode FROM fnGetUserChildren(@Salesman))
      AND EXISTS (SELECT 1 FROM PDate d WHERE d.FYear = t.Year AND d.Month = t.Month AND d.Date >= @From AND d.Date < @To)

    INSERT INTO #TvbRows (BrandId, Brand, Tgt, Ach)
    SELECT i.BrandId, i.Brand, 0, ISNULL(s.SaleQuantity, 0)
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND EXISTS (SELECT 1 FROM fnGetCustomersOfUser(@Salesman) u WHERE u.CustomerId = s.CustomerId AND u.DivisionId = i.DivisionId)

    SELECT 0 AS Seq, BrandId, MAX(Brand) AS Brand, SUM(Tgt) AS Tgt, SUM(Ach) AS Ach
    INTO #TvbBrands
    FROM #TvbRows
    GROUP BY BrandId

    INSERT INTO #TvbBrands (Seq, BrandId, Brand, Tgt, Ach)
    SELECT 1, '', 'GRANDTOTAL', SUM(Tgt), SUM(Ach)
    FROM #TvbBrands
    HAVING COUNT(*) > 0

    SELECT CASE WHEN Seq = 0 THEN CAST(ROW_NUMBER() OVER (ORDER BY Seq, Brand) AS varchar(10)) ELSE '' END AS SL,
           Brand AS BRAND,
           CAST(Tgt AS numeric(18, 2)) AS TARGET,
           CAST(Ach AS numeric(18, 2)) AS ACHIEVEMENT,
           CASE WHEN Tgt <> 0 THEN CAST(ROUND(100.0 * Ach / Tgt, 2) AS numeric(18, 2)) END AS [ACH%]
    FROM #TvbBrands
    ORDER BY Seq, Brand

    DROP TABLE #TvbBrands
    DROP TABLE #TvbRows
END
