-- Trend analysis (078's TrendAnalysis): the sales quantity of the customers allocated to @LoginId or to those
-- under him (of items of division @Division; '' all), by the customer's area (DISTRICT) and brand, this year (TY)
-- and the year before (LY): the month to @ToDate (MTD) and the financial year (from the FIRSTMONTH setting) to
-- @ToDate (YTD), with the difference and the growth %. Each area closes with its total (DISTRICT 'SUBTOTAL',
-- BRAND 'TOTAL'), and a grand total ends the report.
CREATE PROCEDURE TrendAnalysis
    @LoginId varchar(15), @Division varchar(15), @ToDate datetime
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @FirstMonth int, @MonthStart datetime, @YearStart datetime, @End datetime
    SELECT @FirstMonth = CAST(Name AS int) FROM Settings WHERE Id = 'FIRSTMONTH'
    SET @FirstMonth = ISNULL(@FirstMonth, 1)
    SET @End = DATEADD(day, 1, @ToDate)
    SET @MonthStart = DATEADD(day, 1 - DAY(@ToDate), @ToDate)
    SET @YearStart = DATEADD(month, @FirstMonth - MONTH(@MonthStart), @MonthStart)
    IF @YearStart > @MonthStart SET @YearStart = DATEADD(year, -1, @YearStart)

    SELECT ISNULL(c.Area, '') AS District, ISNULL(i.Brand, '') AS Brand,
           SUM(CASE WHEN s.VoucherDate >= @MonthStart AND s.VoucherDate < @End THEN s.SaleQuantity ELSE 0 END) AS MtdTy,
           SUM(CASE WHEN s.VoucherDate >= DATEADD(year, -1, @MonthStart) AND s.VoucherDate < DATEADD(year, -1, @End) THEN s.SaleQuantity ELSE 0 END) AS MtdLy,
           SUM(CASE WHEN s.VoucherDate >= @YearStart AND s.VoucherDate < @End THEN s.SaleQuantity ELSE 0 END) AS YtdTy,
           SUM(CASE WHEN s.VoucherDate >= DATEADD(year, -1, @YearStart) AND s.VoucherDate < DATEADD(year, -1, @End) THEN s.SaleQuantity ELSE 0 END) AS YtdLy
    INTO #Trend
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@LoginId))
      AND (@Division = '' OR i.DivisionId = @Division)
      AND s.VoucherDate >= DATEADD(year, -1, @YearStart) AND s.VoucherDate < @End
    GROUP BY ISNULL(c.Area, ''), ISNULL(i.Brand, '')

    SELECT District, Brand, MtdTy, MtdLy, YtdTy, YtdLy, District AS SortArea, 0 AS SortRow INTO #Rows FROM #Trend
    INSERT INTO #Rows SELECT 'SUBTOTAL', 'TOTAL', SUM(MtdTy), SUM(MtdLy), SUM(YtdTy), SUM(YtdLy), District, 1 FROM #Trend GROUP BY District
    INSERT INTO #Rows SELECT 'GRANDTOTAL', 'GRANDTOTAL', SUM(MtdTy), SUM(MtdLy), SUM(YtdTy), SUM(YtdLy), NULL, 2 FROM #Trend HAVING COUNT(*) > 0

    SELECT District AS DISTRICT, Brand AS BRAND, MtdTy AS [MTD_TY], MtdLy AS [MTD_LY], MtdTy - MtdLy AS [MTD_(-/+)],
           CAST(CASE WHEN MtdLy = 0 THEN 0 ELSE ROUND((MtdTy - MtdLy) * 100.0 / MtdLy, 2) END AS numeric(18, 2)) AS [MTD_GRTH],
           YtdTy AS [YTD_TY], YtdLy AS [YTD_LY], YtdTy - YtdLy AS [YTD_(-/+)],
           CAST(CASE WHEN YtdLy = 0 THEN 0 ELSE ROUND((YtdTy - YtdLy) * 100.0 / YtdLy, 2) END AS numeric(18, 2)) AS [YTD_GRTH]
    FROM #Rows
    ORDER BY SortRow / 2, SortArea, SortRow, Brand
END
