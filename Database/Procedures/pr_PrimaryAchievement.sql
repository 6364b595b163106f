-- Primary achievement of @Month (1-12) of @Year: each distributor's and brand's primary target
-- (DistributorPrimaryTarget) against its purchases from the company (COMPANYPURCHASES, by the items' brands), for
-- the month and cumulative from January to it, with the achievement in per cent of the target and the purchases of
-- the same periods a year before. A row a distributor and brand that has a target or purchases in those periods.
CREATE PROCEDURE pr_PrimaryAchievement
    @Year varchar(4),
    @Month varchar(2)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @y int, @m int
    SET @y = CONVERT(int, @Year)
    SET @m = CONVERT(int, @Month)

    SELECT t.DistributorId, t.BrandId,
        SUM(CASE WHEN t.Month = @m THEN t.Quantity ELSE 0 END) AS MonthPlan, SUM(t.Quantity) AS CumPlan,
        0.0 AS MonthAch, 0.0 AS CumAch, 0.0 AS MonthLY, 0.0 AS CumLY
    INTO #Ach
    FROM DistributorPrimaryTarget t
    WHERE t.Year = @Year AND t.Month <= @m
    GROUP BY t.DistributorId, t.BrandId

    SELECT c.DistributorId, i.BrandId, YEAR(c.VoucherDate) AS Y, MONTH(c.VoucherDate) AS M, ISNULL(c.PurchaseQuantity, 0) AS Qty
    INTO #Pur
    FROM CompanyPurchases c INNER JOIN PItem i ON i.ItemId = c.ItemId
    WHERE YEAR(c.VoucherDate) IN (@y, @y - 1) AND MONTH(c.VoucherDate) <= @m

    INSERT INTO #Ach (DistributorId, BrandId, MonthPlan, CumPlan, MonthAch, CumAch, MonthLY, CumLY)
    SELECT DISTINCT p.DistributorId, p.BrandId, 0, 0, 0, 0, 0, 0
    FROM #Pur p
    WHERE NOT EXISTS (SELECT 1 FROM #Ach a WHERE a.DistributorId = p.DistributorId AND a.BrandId = p.BrandId)

    UPDATE #Ach SET
        MonthAch = ISNULL((SELECT SUM(p.Qty) FROM #Pur p WHERE p.DistributorId = #Ach.DistributorId AND p.BrandId = #Ach.BrandId AND p.Y = @y AND p.M = @m), 0),
        CumAch = ISNULL((SELECT SUM(p.Qty) FROM #Pur p WHERE p.DistributorId = #Ach.DistributorId AND p.BrandId = #Ach.BrandId AND p.Y = @y), 0),
        MonthLY = ISNULL((SELECT SUM(p.Qty) FROM #Pur p WHERE p.DistributorId = #Ach.DistributorId AND p.BrandId = #Ach.BrandId AND p.Y = @y - 1 AND p.M = @m), 0),
        CumLY = ISNULL((SELECT SUM(p.Qty) FROM #Pur p WHERE p.DistributorId = #Ach.DistributorId AND p.BrandId = #Ach.BrandId AND p.Y = @y - 1), 0)

    SELECT ISNULL(d.Distributor, a.DistributorId) AS Distributor, ISNULL(b.Brand, a.BrandId) AS Brand,
        CONVERT(decimal(18,2), a.MonthPlan) AS [Plan For The Month], CONVERT(decimal(18,2), a.CumPlan) AS [Plan Upto The Month],
        CONVERT(decimal(18,2), a.MonthAch) AS [Achievement For The Month], CONVERT(decimal(18,2), a.CumAch) AS [Achievement Upto The Month],
        CONVERT(decimal(18,2), CASE WHEN a.MonthPlan = 0 THEN 0 ELSE a.MonthAch * 100.0 / a.MonthPlan END) AS [% Achievement For The Month],
        CONVERT(decimal(18,2), CASE WHEN a.CumPlan = 0 THEN 0 ELSE a.CumAch * 100.0 / a.CumPlan END) AS [% Achievement Upto The Month],
        CONVERT(decimal(18,2), a.MonthLY) AS [Last Year For The Month], CONVERT(decimal(18,2), a.CumLY) AS [Last Year Upto The Month]
    FROM #Ach a
    LEFT JOIN PDistributor d ON d.DistributorId = a.DistributorId
    LEFT JOIN (SELECT BrandId, MAX(Brand) AS Brand FROM PItem GROUP BY BrandId) b ON b.BrandId = a.BrandId
    ORDER BY Distributor, Brand
    DROP TABLE #Pur
    DROP TABLE #Ach
END
