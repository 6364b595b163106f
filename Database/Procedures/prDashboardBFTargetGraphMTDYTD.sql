-- 260's BF Target Dashboard: the brands' targets of @UserId's distributors (fnGetDistributorOfUser; DistributorTarget,
-- a target of an item counting for its item's brand) against their sales (Sales of the brand's items), month to date
-- and year to date (from the first day of today's financial year, PDate's FYear), as two graphs: each a table naming
-- its kind ('TABULAR'), then its rows: GraphName (the graph's title), Brand, Target, Achievement and Ach % (the
-- achievement over the target). A target counts when a day of its month (PDate's FYear and Month) is in the dates.
-- @DateTimeCondition (the dashboard filter that the page reads from the session, which no built page sets) and the two
-- empty arguments are not used.
CREATE PROCEDURE prDashboardBFTargetGraphMTDYTD
    @UserId varchar(15),
    @DateTimeCondition varchar(50) = '',
    @Criteria1 varchar(50) = '',
    @Criteria2 varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Today datetime = CAST(CONVERT(varchar(8), GETDATE(), 112) AS datetime)
    DECLARE @MonthStart datetime = DATEADD(day, 1 - DAY(@Today), @Today)
    DECLARE @YearStart datetime = (SELECT MIN(p.Date) FROM PDate p WHERE p.FYear = (SELECT t.FYear FROM PDate t WHERE t.Date = @Today))

    CREATE TABLE #Figure (Period varchar(3), BrandId varchar(15), Target numeric(18,3), Achieved numeric(18,3))
    INSERT INTO #Figure
    SELECT x.Period, COALESCE(t.BrandId, i.BrandId), t.Quantity, 0
    FROM DistributorTarget t
    LEFT JOIN PItem i ON i.ItemId = t.ItemId
    CROSS JOIN (SELECT 'MTD' AS Period, @MonthStart AS FromDate UNION ALL SELECT 'YTD', @YearStart) x
    WHERE t.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND EXISTS (SELECT 1 FROM PDate d WHERE d.FYear = t.Year AND d.Month = t.Month AND d.Date >= x.FromDate AND d.Date <= @Today)
    INSERT INTO #Figure
    SELECT x.Period, i.BrandId, 0, s.SaleQuantity
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    CROSS JOIN (SELECT 'MTD' AS Period, @MonthStart AS FromDate UNION ALL SELECT 'YTD', @YearStart) x
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND s.VoucherDate >= x.FromDate AND s.VoucherDate < DATEADD(day, 1, @Today)

    SELECT 'TABULAR' AS GraphType
    SELECT 'Brand Target Vs Achievement MTD' AS GraphName, (SELECT MAX(i.Brand) FROM PItem i WHERE i.BrandId = f.BrandId) AS Brand,
        SUM(f.Target) AS Target, SUM(f.Achieved) AS Achievement,
        CASE WHEN SUM(f.Target) = 0 THEN 0 ELSE CAST(SUM(f.Achieved) * 100 / SUM(f.Target) AS numeric(18,2)) END AS [Ach %]
    FROM #Figure f WHERE f.Period = 'MTD'
    GROUP BY f.BrandId
    ORDER BY 2
    SELECT 'TABULAR' AS GraphType
    SELECT 'Brand Target Vs Achievement YTD' AS GraphName, (SELECT MAX(i.Brand) FROM PItem i WHERE i.BrandId = f.BrandId) AS Brand,
        SUM(f.Target) AS Target, SUM(f.Achieved) AS Achievement,
        CASE WHEN SUM(f.Target) = 0 THEN 0 ELSE CAST(SUM(f.Achieved) * 100 / SUM(f.Target) AS numeric(18,2)) END AS [Ach %]
    FROM #Figure f WHERE f.Period = 'YTD'
    GROUP BY f.BrandId
    ORDER BY 2

    DROP TABLE #Figure
END
