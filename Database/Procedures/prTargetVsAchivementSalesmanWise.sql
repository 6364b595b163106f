-- Target against achievement of a salesman (and the users below him), brand by brand, for the month @FromDate to
-- @ToDate, cumulative from the start of its financial year, and projected to the year's end. Targets: SalesmanTarget
-- of the month's financial year (PDate's FYear). Achievement: the sales (Sales) of his customers
-- (fnGetCustomersOfUser) in the item's division; LY: the same dates a year before. Brand, division (@DivisionId, and
-- the session's division @SelDivision), customer class, octroi zone and area (the area or any under it,
-- AreaParentList) narrow it; empty: all. Percentages of target (%) and growth over LY (GROWTH%); the projection is
-- the cumulative achievement run over twelve months, BAL what is left of the year's target and RRR that balance a
-- remaining month. The last row, GRANDTOTAL, totals every brand.
CREATE PROCEDURE prTargetVsAchivementSalesmanWise
    @UserId varchar(15),
    @BrandId varchar(15) = '',
    @AreaId varchar(15) = '',
    @CustomerClassId varchar(15) = '',
    @SelDivision varchar(15) = '',
    @DivisionId varchar(15) = '',
    @OctroiZoneId varchar(15) = '',
    @FromDate nvarchar(30),
    @ToDate nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @FYear varchar(9), @MonthOrder int, @YearStart datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SELECT @FYear = FYear, @MonthOrder = MonthNameOrder FROM PDate WHERE Date = @From
    SELECT @YearStart = MIN(Date) FROM PDate WHERE FYear = @FYear

    SELECT i.BrandId, i.Brand,
           CAST(CASE WHEN m.MonthNameOrder = @MonthOrder THEN ISNULL(t.Quantity, 0) ELSE 0 END AS numeric(18, 3)) AS FtmTgt,
           CAST(0 AS numeric(18, 3)) AS FtmAch, CAST(0 AS numeric(18, 3)) AS FtmLy,
           CAST(CASE WHEN m.MonthNameOrder <= @MonthOrder THEN ISNULL(t.Quantity, 0) ELSE 0 END AS numeric(18, 3)) AS CummTgt,
           CAST(0 AS numeric(18, 3)) AS CummAch, CAST(0 AS numeric(18, 3)) AS CummLy,
           CAST(ISNULL(t.Quantity, 0) AS numeric(18, 3)) AS YearTgt
    INTO #TvaRows
    FROM SalesmanTarget t
    INNER JOIN PItem i ON i.ItemId = t.ItemId
    INNER JOIN (SELECT DISTINCT Month, MonthNameOrder FROM PDate) m ON m.Month = t.Month
    WHERE t.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND t.Year = @FYear
      AND (ISNULL(@BrandId, '') = '' OR i.BrandId = @BrandId)
      AND (ISNULL(@DivisionId, '') = '' OR i.DivisionId = @DivisionId)
      AND (ISNULL(@SelDivision, '') = '' OR i.DivisionId = @SelDivision)

    INSERT INTO #TvaRows (BrandId, Brand, FtmTgt, FtmAch, FtmLy, CummTgt, CummAch, CummLy, YearTgt)
    SELECT i.BrandId, i.Brand, 0,
           CASE WHEN s.VoucherDate >= @From AND s.VoucherDate < @To THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END,
           CASE WHEN s.VoucherDate >= DATEADD(year, -1, @From) AND s.VoucherDate < DATEADD(year, -1, @To) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END,
           0,
           CASE WHEN s.VoucherDate >= @YearStart AND s.VoucherDate < @To THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END,
           CASE WHEN s.VoucherDate >= DATEADD(year, -1, @YearStart) AND s.VoucherDate < DATEADD(year, -1, @To) THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END,
           0
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= DATEADD(year, -1, @YearStart) AND s.VoucherDate < @To
      AND EXISTS (SELECT 1 FROM fnGetCustomersOfUser(@UserId) u WHERE u.CustomerId = s.CustomerId AND u.DivisionId = i.DivisionId)
      AND (ISNULL(@BrandId, '') = '' OR i.BrandId = @BrandId)
      AND (ISNULL(@DivisionId, '') = '' OR i.DivisionId = @DivisionId)
      AND (ISNULL(@SelDivision, '') = '' OR i.DivisionId = @SelDivision)
      AND (ISNULL(@CustomerClassId, '') = '' OR c.CustomerClassId = @CustomerClassId)
      AND (ISNULL(@OctroiZoneId, '') = '' OR c.OctroiZoneId = @OctroiZoneId)
      AND (ISNULL(@AreaId, '') = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))

    SELECT 0 AS Seq, BrandId, MAX(Brand) AS Brand, SUM(FtmTgt) AS FtmTgt, SUM(FtmAch) AS FtmAch, SUM(FtmLy) AS FtmLy,
           SUM(CummTgt) AS CummTgt, SUM(CummAch) AS CummAch, SUM(CummLy) AS CummLy, SUM(YearTgt) AS YearTgt
    INTO #TvaBrands
    FROM #TvaRows
    GROUP BY BrandId
    HAVING SUM(YearTgt) <> 0 OR SUM(CummAch) <> 0 OR SUM(CummLy) <> 0

    INSERT INTO #TvaBrands (Seq, BrandId, Brand, FtmTgt, FtmAch, FtmLy, CummTgt, CummAch, CummLy, YearTgt)
    SELECT 1, '', 'GRANDTOTAL', SUM(FtmTgt), SUM(FtmAch), SUM(FtmLy), SUM(CummTgt), SUM(CummAch), SUM(CummLy), SUM(YearTgt)
    FROM #TvaBrands
    HAVING COUNT(*) > 0

    SELECT CASE WHEN Seq = 0 THEN CAST(ROW_NUMBER() OVER (ORDER BY Seq, Brand) AS varchar(10)) ELSE '' END AS SRNO,
           Brand AS BRAND,
           CAST(FtmTgt AS numeric(18, 2)) AS FTM_TGT,
           CAST(FtmAch AS numeric(18, 2)) AS FTM_ACH,
           CASE WHEN FtmTgt <> 0 THEN CAST(ROUND(100.0 * FtmAch / FtmTgt, 2) AS numeric(18, 2)) END AS [FTM_ACH%],
           CAST(FtmLy AS numeric(18, 2)) AS FTM_LY,
           CASE WHEN FtmLy <> 0 THEN CAST(ROUND(100.0 * (FtmAch - FtmLy) / FtmLy, 2) AS numeric(18, 2)) END AS [FTM_GROWTH%],
           CAST(CummTgt AS numeric(18, 2)) AS CUMM_TGT,
           CAST(CummAch AS numeric(18, 2)) AS CUMM_ACH,
           CASE WHEN CummTgt <> 0 THEN CAST(ROUND(100.0 * CummAch / CummTgt, 2) AS numeric(18, 2)) END AS [CUMM_ACH%],
           CAST(CummLy AS numeric(18, 2)) AS CUMM_LY,
           CASE WHEN CummLy <> 0 THEN CAST(ROUND(100.0 * (CummAch - CummLy) / CummLy, 2) AS numeric(18, 2)) END AS [CUMM_GROWTH%],
           CAST(YearTgt AS numeric(18, 2)) AS YTDPROJ_TGT,
           CAST(CummAch AS numeric(18, 2)) AS YTDPROJ_ACH,
           CAST(ROUND(1.0 * CummAch * 12 / @MonthOrder, 2) AS numeric(18, 2)) AS YTDPROJ_PROJ,
           CASE WHEN YearTgt <> 0 THEN CAST(ROUND(100.0 * CummAch * 12 / @MonthOrder / YearTgt, 2) AS numeric(18, 2)) END AS [YTDPROJ_PROJ%],
           CAST(YearTgt - CummAch AS numeric(18, 2)) AS YTDPROJ_BAL,
           CAST(ROUND(1.0 * (YearTgt - CummAch) / CASE WHEN @MonthOrder < 12 THEN 12 - @MonthOrder ELSE 1 END, 2) AS numeric(18, 2)) AS YTDPROJ_RRR
    FROM #TvaBrands
    ORDER BY Seq, Brand

    DROP TABLE #TvaBrands
    DROP TABLE #TvaRows
END
