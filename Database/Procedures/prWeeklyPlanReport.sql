-- The weekly plan report (286's WeeklyPlanReport) of an executive (@tse) for a month (@yearmonth, 'yyyy-MM'), brand by
-- brand (@brand; '' every brand he planned): the share of the month planned for each of its four weeks
-- (BrandMonthWeekProjection, saved by 083's WeeklyPlanning) beside the sales his customers made of the brand in each
-- week (days 1-7, 8-14, 15-21, 22 to the month's end), in the item's division; @division (the session's item type)
-- narrows the brands, '' takes all. The first column is left for the screen's expand image.
CREATE PROCEDURE prWeeklyPlanReport
    @yearmonth varchar(10),
    @division varchar(15) = '',
    @tse varchar(15),
    @brand varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Year int, @Month int, @From datetime, @To datetime
    SET @Year = CAST(LEFT(@yearmonth, 4) AS int)
    SET @Month = CAST(SUBSTRING(@yearmonth, 6, 2) AS int)
    SET @From = DATEFROMPARTS(@Year, @Month, 1)
    SET @To = DATEADD(month, 1, @From)

    SELECT p.BrandId, MAX(p.Week1) AS Week1, MAX(p.Week2) AS Week2, MAX(p.Week3) AS Week3, MAX(p.Week4) AS Week4
    INTO #Plans
    FROM BrandMonthWeekProjection p
    WHERE p.UserId = @tse AND p.Year = @Year AND p.Month = @Month
      AND (ISNULL(@brand, '') = '' OR p.BrandId = @brand)
    GROUP BY p.BrandId

    SELECT '' AS [ ], (SELECT TOP 1 i.Brand FROM PItem i WHERE i.BrandId = p.BrandId) AS BRAND,
           p.Week1 AS [WEEK1 PLAN%], p.Week2 AS [WEEK2 PLAN%], p.Week3 AS [WEEK3 PLAN%], p.Week4 AS [WEEK4 PLAN%],
           CAST(ISNULL(SUM(CASE WHEN DAY(s.VoucherDate) <= 7 THEN s.SaleQuantity END), 0) AS numeric(18, 2)) AS [WEEK1 SALE],
           CAST(ISNULL(SUM(CASE WHEN DAY(s.VoucherDate) BETWEEN 8 AND 14 THEN s.SaleQuantity END), 0) AS numeric(18, 2)) AS [WEEK2 SALE],
           CAST(ISNULL(SUM(CASE WHEN DAY(s.VoucherDate) BETWEEN 15 AND 21 THEN s.SaleQuantity END), 0) AS numeric(18, 2)) AS [WEEK3 SALE],
           CAST(ISNULL(SUM(CASE WHEN DAY(s.VoucherDate) >= 22 THEN s.SaleQuantity END), 0) AS numeric(18, 2)) AS [WEEK4 SALE]
    FROM #Plans p
    LEFT JOIN PItem i ON i.BrandId = p.BrandId AND (ISNULL(@division, '') = '' OR i.ItemTypeId = @division)
    LEFT JOIN Sales s ON s.ItemId = i.ItemId AND s.VoucherDate >= @From AND s.VoucherDate < @To
         AND EXISTS (SELECT 1 FROM fnGetCustomersOfUser(@tse) u WHERE u.CustomerId = s.CustomerId AND u.DivisionId = i.DivisionId)
    GROUP BY p.BrandId, p.Week1, p.Week2, p.Week3, p.Week4
    ORDER BY BRAND

    DROP TABLE #Plans
END
