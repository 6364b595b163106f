-- 321's Dashboard Outlet Segment, its YTD Sales Analysis, written from its page beside 213's
-- pr_DashboardCustomerSegmentAnalysis (the same choices: the distributors @DistributorIds, ids as numbers separated by
-- commas, '' for every verified distributor the user may see; the brands @BrandIds and product lines @ItemGroupIds,
-- '' for all; @SubFilter as the page passes it): the sales (Sales.SaleQuantity) of each outlet segment
-- (PCustomer.CustomerSegment) in the financial year @Year (PDate.FYear) up to the day of that year that today is of
-- the current one, against the same days of the year before, and the growth in per cent.
-- Results: a row a segment; the count of distributors whose sales they hold.
CREATE PROCEDURE prDashboardYTDSalesAnalysis
    @UserId varchar(15),
    @DistributorIds varchar(4000),
    @BrandIds varchar(4000),
    @SubFilter varchar(500),
    @Year varchar(10),
    @ItemGroupIds varchar(4000)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @UserType varchar(10) = '', @Start datetime, @End datetime, @Today datetime, @CurStart datetime, @Upto datetime
    SELECT @UserType = ISNULL(CAST(Type AS varchar(10)), '') FROM UserMaster WHERE Id = @UserId
    SELECT @Start = MIN(Date), @End = MAX(Date) FROM PDate WHERE FYear = @Year
    SET @Today = CONVERT(datetime, CONVERT(varchar(10), GETDATE(), 120))
    SELECT @CurStart = MIN(Date) FROM PDate WHERE FYear = (SELECT MAX(FYear) FROM PDate WHERE Date = @Today)
    SET @Upto = DATEADD(day, DATEDIFF(day, @CurStart, @Today), @Start)
    IF @Upto > @End SET @Upto = @End
    DECLARE @Dists varchar(4000) = ',' + REPLACE(ISNULL(@DistributorIds, ''), ' ', '') + ','
    DECLARE @Brands varchar(4000) = ',' + REPLACE(ISNULL(@BrandIds, ''), ' ', '') + ','
    DECLARE @Groups varchar(4000) = ',' + REPLACE(ISNULL(@ItemGroupIds, ''), ' ', '') + ','

    SELECT DISTINCT d.DistributorId
    INTO #YtdDist
    FROM PDistributor d INNER JOIN DistributorDivisionVerification v ON v.DistributorId = d.DistributorId
    WHERE (@Dists = ',,' OR CHARINDEX(',' + CAST(CAST(d.DistributorId AS int) AS varchar(15)) + ',', @Dists) > 0)
      AND (@UserType <> '3' OR d.UserId = @UserId)
      AND (@UserType NOT IN ('7', '8') OR d.DistributorId IN (SELECT DistributorId FROM DISTRIBUTORDIVISIONSALESMAN WHERE UserId = @UserId))

    SELECT ISNULL(NULLIF(c.CustomerSegment, ''), 'OTHERS') AS Name, s.DistributorId,
           CASE WHEN s.VoucherDate >= @Start THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END AS ThisYear,
           CASE WHEN s.VoucherDate < @Start THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END AS LastYear
    INTO #YtdRows
    FROM Sales s
    INNER JOIN #YtdDist x ON x.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE ((s.VoucherDate >= @Start AND s.VoucherDate < DATEADD(day, 1, @Upto))
           OR (s.VoucherDate >= DATEADD(year, -1, @Start) AND s.VoucherDate < DATEADD(day, 1, DATEADD(year, -1, @Upto))))
      AND (@Brands = ',,' OR CHARINDEX(',' + CAST(CAST(i.BrandId AS int) AS varchar(15)) + ',', @Brands) > 0)
      AND (@Groups = ',,' OR CHARINDEX(',' + CAST(CAST(i.ItemGroupId AS int) AS varchar(15)) + ',', @Groups) > 0)

    SELECT Name AS [Outlet Segment], CAST(SUM(ThisYear) AS numeric(18, 2)) AS YTD, CAST(SUM(LastYear) AS numeric(18, 2)) AS LYTD,
           CAST(CASE WHEN SUM(LastYear) <> 0 THEN (SUM(ThisYear) - SUM(LastYear)) * 100.0 / SUM(LastYear) ELSE 0 END AS numeric(18, 2)) AS [Growth %]
    FROM #YtdRows GROUP BY Name ORDER BY Name

    SELECT COUNT(DISTINCT DistributorId) AS Distributors FROM #YtdRows
END
