-- Sales and competition sales in the industry format (285's SalesAndCompetitionSalesYTDReport), written from its page:
-- the quantities that the distributors of the user's areas (@LoginId: UserAreaMapping, AreaParentList) sold of their
-- own items (Sales, PItem) and of the competitors' (CompetitionSales, PItemCompetition), free quantities left out.
-- @ReportId '0' (YTD): one row a brand, own brands first: the period's quantity (@FromDt to @ToDt), the year to date
-- (from the first month of the financial year of @ToDt, Settings' FIRSTMONTH, to @ToDt) and the brand's share of the
-- period's industry total (own and competition), in per cent; the last row, TOTAL, the industry. @ReportId '1' (daily
-- order data): one row a day and brand with its quantity in the period. @Brand, @ItemType and @ItemSubGroup narrow the
-- own items ('' all; the competitors' items hold none of them); @UOM, the unit chosen, is accepted as the page passes
-- it: quantities are in the items' own units (the page shows "ReportingUOM" when none is chosen).
CREATE PROCEDURE prSaleAndCompetitionSaleIndustryFormat
    @LoginId varchar(15),
    @Brand varchar(15) = '',
    @FromDt varchar(30),
    @ToDt varchar(30),
    @ItemType varchar(15) = '',
    @ItemSubGroup varchar(15) = '',
    @UOM varchar(15) = '',
    @ReportId varchar(1) = '0'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @FirstMonth int, @YearStart datetime
    SET @From = CONVERT(datetime, @FromDt)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDt))
    SELECT @FirstMonth = CAST(Name AS int) FROM Settings WHERE Id = 'FIRSTMONTH'
    SET @FirstMonth = ISNULL(@FirstMonth, 4)
    SET @YearStart = CONVERT(datetime, CAST(YEAR(CONVERT(datetime, @ToDt)) AS varchar(4)) + '-' + RIGHT('0' + CAST(@FirstMonth AS varchar(2)), 2) + '-01')
    IF @YearStart > CONVERT(datetime, @ToDt) SET @YearStart = DATEADD(year, -1, @YearStart)
    IF @YearStart > @From SET @YearStart = @From

    SELECT 0 AS Own, i.Brand, s.VoucherDate, ISNULL(s.SaleQuantity, 0) AS Quantity
    INTO #Industry
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @YearStart AND s.VoucherDate < @To
      AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u WHERE u.UserId = @LoginId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')
      AND (ISNULL(@Brand, '') = '' OR i.BrandId = @Brand)
      AND (ISNULL(@ItemType, '') = '' OR i.ItemTypeId = @ItemType)
      AND (ISNULL(@ItemSubGroup, '') = '' OR i.ItemSubGroupId = @ItemSubGroup)

    INSERT INTO #Industry (Own, Brand, VoucherDate, Quantity)
    SELECT 1, c.Brand, s.VoucherDate, ISNULL(s.SaleQuantity, 0)
    FROM CompetitionSales s
    INNER JOIN PItemCompetition c ON c.ItemId = s.ItemId
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @YearStart AND s.VoucherDate < @To
      AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u WHERE u.UserId = @LoginId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')

    IF @ReportId = '1'
    BEGIN
        SELECT CONVERT(varchar(11), VoucherDate, 106) AS [DATE], CASE WHEN Own = 0 THEN 'Own' ELSE 'Competition' END AS [TYPE],
               Brand AS BRAND, CAST(SUM(Quantity) AS numeric(18, 2)) AS QUANTITY
        FROM #Industry
        WHERE VoucherDate >= @From
        GROUP BY CONVERT(varchar(11), VoucherDate, 106), VoucherDate, Own, Brand
        ORDER BY VoucherDate, Own, Brand
        RETURN
    END

    DECLARE @Total numeric(18, 3)
    SELECT @Total = SUM(Quantity) FROM #Industry WHERE VoucherDate >= @From

    SELECT [TYPE], BRAND, [PERIOD], [YTD], [SHARE%]
    FROM (SELECT Own AS Seq, CASE WHEN Own = 0 THEN 'Own' ELSE 'Competition' END AS [TYPE], Brand AS BRAND,
                 CAST(SUM(CASE WHEN VoucherDate >= @From THEN Quantity ELSE 0 END) AS numeric(18, 2)) AS [PERIOD],
                 CAST(SUM(Quantity) AS numeric(18, 2)) AS [YTD],
                 CASE WHEN @Total <> 0 THEN CAST(ROUND(100.0 * SUM(CASE WHEN VoucherDate >= @From THEN Quantity ELSE 0 END) / @Total, 2) AS numeric(18, 2)) END AS [SHARE%]
          FROM #Industry
          GROUP BY Own, Brand
          UNION ALL
          SELECT 2, 'TOTAL', '', CAST(ISNULL(@Total, 0) AS numeric(18, 2)), CAST(SUM(Quantity) AS numeric(18, 2)),
                 CASE WHEN @Total <> 0 THEN CAST(100 AS numeric(18, 2)) END
          FROM #Industry) r
    ORDER BY Seq, BRAND
END
