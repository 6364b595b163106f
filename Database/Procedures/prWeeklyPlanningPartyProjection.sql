-- A party's sales of a brand around a month ('2024-6': calendar year and month), for the weekly plan's projection
-- popup (InsertCustomerProjection): one row of last year's sales over the financial year's months before the same
-- month (LYTD) and their monthly average, this year's (YTD) and theirs, YTD's growth over LYTD (%), last year's sales
-- of the month itself (LYTM) and this year's of the month before (TYLM). The financial year comes from PDate.FYear.
CREATE PROCEDURE prWeeklyPlanningPartyProjection
    @Period varchar(10),
    @CustomerId varchar(15),
    @BrandId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Month datetime, @FYStart datetime, @Months int, @LYTD numeric(18, 3), @YTD numeric(18, 3), @LYTM numeric(18, 3), @TYLM numeric(18, 3)
    SET @Month = DATEFROMPARTS(CAST(LEFT(@Period, CHARINDEX('-', @Period) - 1) AS int), CAST(SUBSTRING(@Period, CHARINDEX('-', @Period) + 1, 2) AS int), 1)
    SELECT @FYStart = MIN(Date) FROM PDate WHERE FYear = (SELECT FYear FROM PDate WHERE Date = @Month)
    SET @Months = DATEDIFF(month, @FYStart, @Month)

    SELECT s.VoucherDate, ISNULL(s.SaleQuantity, 0) AS Qty
    INTO #PartySales
    FROM Sales s
    WHERE s.CustomerId = @CustomerId AND s.ItemId IN (SELECT ItemId FROM PItem WHERE BrandId = @BrandId)
      AND s.VoucherDate >= DATEADD(year, -1, @FYStart) AND s.VoucherDate < DATEADD(month, 1, @Month)

    SELECT @LYTD = ISNULL(SUM(CASE WHEN VoucherDate >= DATEADD(year, -1, @FYStart) AND VoucherDate < DATEADD(year, -1, @Month) THEN Qty ELSE 0 END), 0),
           @LYTM = ISNULL(SUM(CASE WHEN VoucherDate >= DATEADD(year, -1, @Month) AND VoucherDate < DATEADD(month, -11, @Month) THEN Qty ELSE 0 END), 0),
           @YTD = ISNULL(SUM(CASE WHEN VoucherDate >= @FYStart AND VoucherDate < @Month THEN Qty ELSE 0 END), 0),
           @TYLM = ISNULL(SUM(CASE WHEN VoucherDate >= DATEADD(month, -1, @Month) AND VoucherDate < @Month THEN Qty ELSE 0 END), 0)
    FROM #PartySales

    SELECT @LYTD AS LYTDSale,
           CAST(CASE WHEN @Months > 0 THEN @LYTD / @Months ELSE 0 END AS numeric(18, 2)) AS LYTDAvg,
           @YTD AS YTDSale,
           CAST(CASE WHEN @Months > 0 THEN @YTD / @Months ELSE 0 END AS numeric(18, 2)) AS YTDAvg,
           CAST(CASE WHEN @LYTD <> 0 THEN @YTD * 100 / @LYTD - 100 ELSE 0 END AS numeric(18, 2)) AS Growth,
           @LYTM AS LYTMSale,
           @TYLM AS TYLMSale
END
