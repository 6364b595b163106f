-- 280's DistributorsPerformanceYTD: a distributor's performance brand by brand as on @ToDate. For the month (from the
-- first of @ToDate's month to @ToDate) and cumulative (from the first day of its financial year, PDate's FYear):
-- the target (DistributorTarget of its months, an item's target counting for its brand), the achievement (Sales of
-- the brand's items, PItem), the achievement over the target in %, last year's sales of the same days (LY FTM) and
-- the growth over them in %; then last year's sales of the whole month (CMTH L.Y. SALE). A last row GRANDTOTAL
-- adds them up. @DistributorId is the distributor's user (UserMaster, the page's list), its distributor DistributorMaster's
-- row of that user. @LoginId and the two empty arguments are not used.
CREATE PROCEDURE prDistBrandWisePerformance
    @LoginId varchar(15),
    @DistributorId varchar(15),
    @ToDate datetime,
    @Criteria1 varchar(50) = '',
    @Criteria2 varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime = CAST(CONVERT(varchar(8), @ToDate, 112) AS datetime)
    DECLARE @MonthStart datetime = DATEADD(day, 1 - DAY(@To), @To)
    DECLARE @YearStart datetime = (SELECT MIN(p.Date) FROM PDate p WHERE p.FYear = (SELECT t.FYear FROM PDate t WHERE t.Date = @To))
    DECLARE @LyTo datetime = DATEADD(year, -1, @To)
    DECLARE @LyMonthStart datetime = DATEADD(year, -1, @MonthStart)
    DECLARE @LyYearStart datetime = DATEADD(year, -1, @YearStart)
    DECLARE @LyMonthEnd datetime = DATEADD(month, 1, @LyMonthStart)

    CREATE TABLE #Figure (BrandId varchar(15), MTgt numeric(18,3), MAch numeric(18,3), MLy numeric(18,3),
        YTgt numeric(18,3), YAch numeric(18,3), YLy numeric(18,3), LyMonth numeric(18,3))
    INSERT INTO #Figure
    SELECT COALESCE(t.BrandId, i.BrandId),
        CASE WHEN EXISTS (SELECT 1 FROM PDate d WHERE d.FYear = t.Year AND d.Month = t.Month AND d.Date >= @MonthStart AND d.Date <= @To) THEN t.Quantity ELSE 0 END,
        0, 0, t.Quantity, 0, 0, 0
    FROM DistributorTarget t
    LEFT JOIN PItem i ON i.ItemId = t.ItemId
    WHERE t.DistributorId IN (SELECT m.Id FROM DistributorMaster m WHERE m.UserId = @DistributorId)
      AND EXISTS (SELECT 1 FROM PDate d WHERE d.FYear = t.Year AND d.Month = t.Month AND d.Date >= @YearStart AND d.Date <= @To)
    INSERT INTO #Figure
    SELECT i.BrandId, 0,
        CASE WHEN s.VoucherDate >= @MonthStart AND s.VoucherDate < DATEADD(day, 1, @To) THEN s.SaleQuantity ELSE 0 END,
        CASE WHEN s.VoucherDate >= @LyMonthStart AND s.VoucherDate < DATEADD(day, 1, @LyTo) THEN s.SaleQuantity ELSE 0 END,
        0,
        CASE WHEN s.VoucherDate >= @YearStart AND s.VoucherDate < DATEADD(day, 1, @To) THEN s.SaleQuantity ELSE 0 END,
        CASE WHEN s.VoucherDate >= @LyYearStart AND s.VoucherDate < DATEADD(day, 1, @LyTo) THEN s.SaleQuantity ELSE 0 END,
        CASE WHEN s.VoucherDate >= @LyMonthStart AND s.VoucherDate < @LyMonthEnd THEN s.SaleQuantity ELSE 0 END
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.DistributorId IN (SELECT m.Id FROM DistributorMaster m WHERE m.UserId = @DistributorId)
      AND s.VoucherDate >= @LyYearStart AND s.VoucherDate < DATEADD(day, 1, @To)

    SELECT (SELECT MAX(i.Brand) FROM PItem i WHERE i.BrandId = f.BrandId) AS BRAND, 0 AS Line,
        SUM(f.MTgt) AS MTgt, SUM(f.MAch) AS MAch, SUM(f.MLy) AS MLy, SUM(f.YTgt) AS YTgt, SUM(f.YAch) AS YAch,
        SUM(f.YLy) AS YLy, SUM(f.LyMonth) AS LyMonth
    INTO #Brand
    FROM #Figure f
    GROUP BY f.BrandId
    INSERT INTO #Brand
    SELECT 'GRANDTOTAL', 1, ISNULL(SUM(MTgt), 0), ISNULL(SUM(MAch), 0), ISNULL(SUM(MLy), 0), ISNULL(SUM(YTgt), 0), ISNULL(SUM(YAch), 0),
        ISNULL(SUM(YLy), 0), ISNULL(SUM(LyMonth), 0) FROM #Brand

    SELECT BRAND,
        CAST(MTgt AS numeric(18,2)) AS [TGT], CAST(MAch AS numeric(18,2)) AS [ACH],
        CAST(CASE WHEN MTgt = 0 THEN 0 ELSE MAch * 100 / MTgt END AS numeric(18,2)) AS [ACH(%)],
        CAST(MLy AS numeric(18,2)) AS [LY FTM],
        CAST(CASE WHEN MLy = 0 THEN 0 ELSE (MAch - MLy) * 100 / MLy END AS numeric(18,2)) AS [%GRTH],
        CAST(YTgt AS numeric(18,2)) AS [CUM TGT], CAST(YAch AS numeric(18,2)) AS [CUM ACH],
        CAST(CASE WHEN YTgt = 0 THEN 0 ELSE YAch * 100 / YTgt END AS numeric(18,2)) AS [CUM ACH(%)],
        CAST(YLy AS numeric(18,2)) AS [CUM LY FTM],
        CAST(CASE WHEN YLy = 0 THEN 0 ELSE (YAch - YLy) * 100 / YLy END AS numeric(18,2)) AS [CUM %GRTH],
        CAST(LyMonth AS numeric(18,2)) AS [CMTH L.Y.SALE]
    FROM #Brand
    ORDER BY Line, BRAND

    DROP TABLE #Figure
    DROP TABLE #Brand
END
