-- Product-wise target against achievement of a user (@UserId: the salesman chosen, or the login) and those under him:
-- for each item, QTY-TARGET, his targets (SalesmanTarget) of the months of @FromDate to @ToDate (PDate's financial
-- year and month); QTY-ACHIEVED, the item's sales (Sales.SaleQuantity) in those dates at his distributors
-- (fnGetDistributorOfUser; @DistributorId: that one alone; @AreaId: those in that area); QTY-VARIANCE, achieved less
-- target; QTY-ACH%, achieved over target; QTY-LY, the sales of the same dates a year before. The last row, TOTAL,
-- totals them.
CREATE PROCEDURE prProductWiseTargetVsAchievement
    @UserId varchar(15),
    @DistributorId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @AreaId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT DistributorId INTO #Distributors FROM PDistributor
    WHERE DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (ISNULL(@DistributorId, '') = '' OR DistributorId = @DistributorId)
      AND (ISNULL(@AreaId, '') = '' OR AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))

    SELECT t.ItemId, SUM(t.Quantity) AS Target, CAST(0 AS numeric(18, 3)) AS Achieved, CAST(0 AS numeric(18, 3)) AS Ly
    INTO #Figures
    FROM SalesmanTarget t
    WHERE t.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND EXISTS (SELECT 1 FROM PDate p WHERE p.FYear = t.Year AND p.Month = t.Month AND p.Date >= @From AND p.Date < @To)
    GROUP BY t.ItemId

    INSERT INTO #Figures (ItemId, Target, Achieved, Ly)
    SELECT s.ItemId, 0, SUM(CASE WHEN s.VoucherDate >= @From THEN s.SaleQuantity ELSE 0 END),
           SUM(CASE WHEN s.VoucherDate < DATEADD(year, -1, @To) THEN s.SaleQuantity ELSE 0 END)
    FROM Sales s
    WHERE s.DistributorId IN (SELECT DistributorId FROM #Distributors)
      AND ((s.VoucherDate >= @From AND s.VoucherDate < @To)
           OR (s.VoucherDate >= DATEADD(year, -1, @From) AND s.VoucherDate < DATEADD(year, -1, @To)))
    GROUP BY s.ItemId

    SELECT ItemId, SUM(Target) AS Target, SUM(Achieved) AS Achieved, SUM(Ly) AS Ly INTO #Items FROM #Figures GROUP BY ItemId

    SELECT SNO, PRODUCT, CODE, [QTY-TARGET], [QTY-ACHIEVED], [QTY-VARIANCE], [QTY-ACH%], [QTY-LY] FROM (
        SELECT 0 AS Ord, '' AS SNO, i.Item AS PRODUCT, ISNULL(i.ERPCode, '') AS CODE,
               CAST(f.Target AS numeric(18, 2)) AS [QTY-TARGET], CAST(f.Achieved AS numeric(18, 2)) AS [QTY-ACHIEVED],
               CAST(f.Achieved - f.Target AS numeric(18, 2)) AS [QTY-VARIANCE],
               CAST(CASE WHEN f.Target <> 0 THEN ROUND(100.0 * f.Achieved / f.Target, 2) ELSE 0 END AS numeric(18, 2)) AS [QTY-ACH%],
               CAST(f.Ly AS numeric(18, 2)) AS [QTY-LY]
        FROM #Items f INNER JOIN PItem i ON i.ItemId = f.ItemId
        UNION ALL
        SELECT 1, '', 'TOTAL', '', CAST(SUM(Target) AS numeric(18, 2)), CAST(SUM(Achieved) AS numeric(18, 2)),
               CAST(SUM(Achieved - Target) AS numeric(18, 2)),
               CAST(CASE WHEN SUM(Target) <> 0 THEN ROUND(100.0 * SUM(Achieved) / SUM(Target), 2) ELSE 0 END AS numeric(18, 2)),
               CAST(SUM(Ly) AS numeric(18, 2))
        FROM #Items HAVING COUNT(*) > 0
    ) x ORDER BY Ord, PRODUCT
END
