-- Secondary sales as on @Date ('dd-MMM-yyyy'): for each distributor of the user (fnGetDistributorsOfUser), its sales
-- (Sales.SaleQuantity) from the first of @Date's month to @Date (CURRENTYEAR) and on the same dates a year before
-- (PREVIOUSYEAR), and its share of all the distributors' sales in each (MTD, LYMTD, in %); a last row, TOTAL.
-- The page heads DIST with a blank, CURRENTYEAR and PREVIOUSYEAR with their dates, MTD and LYMTD with a %.
CREATE PROCEDURE prSecondarySales
    @UserId varchar(15),
    @Date nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @On datetime, @To datetime, @From datetime
    SET @On = CONVERT(datetime, @Date)
    SET @To = DATEADD(day, 1, @On)
    SET @From = DATEADD(day, 1 - DAY(@On), @On)

    SELECT d.Distributor AS DIST,
           SUM(CASE WHEN s.VoucherDate >= @From AND s.VoucherDate < @To THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS TY,
           SUM(CASE WHEN s.VoucherDate >= DATEADD(year, -1, @From) AND s.VoucherDate < DATEADD(year, -1, @To) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS LY
    INTO #SecSales
    FROM PDistributor d
    LEFT JOIN Sales s ON s.DistributorId = d.DistributorId
    WHERE d.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@UserId))
    GROUP BY d.DistributorId, d.Distributor

    DECLARE @TY numeric(18, 3), @LY numeric(18, 3)
    SELECT @TY = SUM(TY), @LY = SUM(LY) FROM #SecSales

    SELECT DIST, CURRENTYEAR, PREVIOUSYEAR, MTD, LYMTD FROM (
        SELECT 0 AS Seq, DIST, CAST(TY AS numeric(18, 2)) AS CURRENTYEAR, CAST(LY AS numeric(18, 2)) AS PREVIOUSYEAR,
               CASE WHEN @TY <> 0 THEN CAST(ROUND(100.0 * TY / @TY, 2) AS numeric(18, 2)) ELSE 0 END AS MTD,
               CASE WHEN @LY <> 0 THEN CAST(ROUND(100.0 * LY / @LY, 2) AS numeric(18, 2)) ELSE 0 END AS LYMTD
        FROM #SecSales
        UNION ALL
        SELECT 1, 'TOTAL', CAST(ISNULL(@TY, 0) AS numeric(18, 2)), CAST(ISNULL(@LY, 0) AS numeric(18, 2)),
               CASE WHEN @TY <> 0 THEN 100 ELSE 0 END, CASE WHEN @LY <> 0 THEN 100 ELSE 0 END
    ) r
    ORDER BY Seq, DIST

    DROP TABLE #SecSales
END
