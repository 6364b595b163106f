-- 170's Distributor Weekly Tracker: a distributor's month (@Date, its first day), one row a brand: the month's target
-- (DistributorTarget of that month of its financial year, by brand or by item) and, for each week of the month
-- (days 1-7, 8-14, 15-21, 22 to the end), the week's target at its weight (20%, 30%, 25%, 25%), the quantity sold to
-- the outlets and its achievement in %; then the month's target, sales and achievement. The page names the columns'
-- headings from their names (~n the week's, a weight's % the achievement, TOTAL the month's).
CREATE PROCEDURE prDistributorWeeklyTracker
    @UserId varchar(15),
    @DistributorId varchar(15),
    @Date varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime = CONVERT(datetime, @Date)
    DECLARE @To datetime = DATEADD(month, 1, @From)

    SELECT i.Brand,
           SUM(CASE WHEN s.VoucherDate < DATEADD(day, 7, @From) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS W1,
           SUM(CASE WHEN s.VoucherDate >= DATEADD(day, 7, @From) AND s.VoucherDate < DATEADD(day, 14, @From) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS W2,
           SUM(CASE WHEN s.VoucherDate >= DATEADD(day, 14, @From) AND s.VoucherDate < DATEADD(day, 21, @From) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS W3,
           SUM(CASE WHEN s.VoucherDate >= DATEADD(day, 21, @From) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS W4
    INTO #Sold
    FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.DistributorId = @DistributorId AND s.VoucherDate >= @From AND s.VoucherDate < @To
    GROUP BY i.Brand

    DECLARE @FYear varchar(9) = CASE WHEN MONTH(@From) >= 4 THEN CAST(YEAR(@From) AS varchar(4)) + '-' + CAST(YEAR(@From) + 1 AS varchar(4))
                                     ELSE CAST(YEAR(@From) - 1 AS varchar(4)) + '-' + CAST(YEAR(@From) AS varchar(4)) END
    SELECT b.Brand, SUM(ISNULL(t.Quantity, 0)) AS Target
    INTO #Target
    FROM DistributorTarget t
    INNER JOIN (SELECT DISTINCT BrandId, Brand FROM PItem) b ON b.BrandId = ISNULL(t.BrandId, (SELECT BrandId FROM PItem WHERE ItemId = t.ItemId))
    WHERE t.DistributorId = @DistributorId AND t.Month = MONTH(@From) AND t.Year = @FYear
    GROUP BY b.Brand

    SELECT b.Brand AS BRANDS, ISNULL(t.Target, 0) AS TARGET,
           CAST(ISNULL(t.Target, 0) * 0.20 AS decimal(18,2)) AS [TGT~1], ISNULL(s.W1, 0) AS [ACH~1],
           CAST(CASE WHEN ISNULL(t.Target, 0) = 0 THEN 0 ELSE ISNULL(s.W1, 0) * 100 / (t.Target * 0.20) END AS decimal(18,2)) AS [20%],
           CAST(ISNULL(t.Target, 0) * 0.30 AS decimal(18,2)) AS [TGT~2], ISNULL(s.W2, 0) AS [ACH~2],
           CAST(CASE WHEN ISNULL(t.Target, 0) = 0 THEN 0 ELSE ISNULL(s.W2, 0) * 100 / (t.Target * 0.30) END AS decimal(18,2)) AS [30%],
           CAST(ISNULL(t.Target, 0) * 0.25 AS decimal(18,2)) AS [TGT~3], ISNULL(s.W3, 0) AS [ACH~3],
           CAST(CASE WHEN ISNULL(t.Target, 0) = 0 THEN 0 ELSE ISNULL(s.W3, 0) * 100 / (t.Target * 0.25) END AS decimal(18,2)) AS [25%~3],
           CAST(ISNULL(t.Target, 0) * 0.25 AS decimal(18,2)) AS [TGT~4], ISNULL(s.W4, 0) AS [ACH~4],
           CAST(CASE WHEN ISNULL(t.Target, 0) = 0 THEN 0 ELSE ISNULL(s.W4, 0) * 100 / (t.Target * 0.25) END AS decimal(18,2)) AS [25%~4],
           ISNULL(t.Target, 0) AS [TGTTOTAL],
           ISNULL(s.W1, 0) + ISNULL(s.W2, 0) + ISNULL(s.W3, 0) + ISNULL(s.W4, 0) AS [ACHTOTAL],
           CAST(CASE WHEN ISNULL(t.Target, 0) = 0 THEN 0 ELSE (ISNULL(s.W1, 0) + ISNULL(s.W2, 0) + ISNULL(s.W3, 0) + ISNULL(s.W4, 0)) * 100 / t.Target END AS decimal(18,2)) AS [100%]
    FROM (SELECT Brand FROM #Sold UNION SELECT Brand FROM #Target) b
    LEFT JOIN #Sold s ON s.Brand = b.Brand
    LEFT JOIN #Target t ON t.Brand = b.Brand
    ORDER BY b.Brand
END
