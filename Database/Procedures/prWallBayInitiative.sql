-- Wall bay initiative (MarketPerformanceReports, 103, its Wallbay Market Share): the outlets with a wall bay (PWallBay)
-- of the distributors asked for (@DistributorIds: ids quoted, comma separated; none means all that @WhereClause, the
-- page's region filter on PDistributor, lets through), in the month and the year up to today (@ToDate's day when
-- prConsolidatedReport asks). Answers the list of tables (their titles; not when @Consolidated), the last invoice date,
-- each wall bay outlet's purchases (SaleQuantity * PriceToStockiest) of each brand from the distributor with the
-- brand's share of the outlet's purchases (Wallbay Market Share), and for each distributor its wall bays, their size,
-- and how many of them it billed and for how much (Wallbay Other Metrics; the outlets are its by DefaultDistributorId).
CREATE PROCEDURE prWallBayInitiative
    @LoginId varchar(15),
    @DistributorIds varchar(max),
    @WhereClause varchar(max),
    @Consolidated int = 0,
    @ToDate varchar(20) = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Date datetime, @MonthFrom datetime, @YearFrom datetime
    SET @Date = CAST(CONVERT(varchar(10), CASE WHEN ISNULL(@ToDate, '') = '' THEN GETDATE() ELSE CONVERT(datetime, @ToDate) END, 120) AS datetime)
    SET @MonthFrom = DATEADD(day, 1 - DAY(@Date), @Date)
    SET @YearFrom = DATEADD(month, 1 - MONTH(@MonthFrom), @MonthFrom)

    CREATE TABLE #Dealers (DistributorId varchar(15))
    DECLARE @Sql nvarchar(max) = 'INSERT INTO #Dealers (DistributorId) SELECT PDistributor.DistributorId FROM PDistributor
        WHERE (@DistributorIds = '''' OR CHARINDEX('''''''' + PDistributor.DistributorId + '''''''', @DistributorIds) > 0) ' + ISNULL(@WhereClause, '')
    EXEC sp_executesql @Sql, N'@DistributorIds varchar(max)', @DistributorIds

    SELECT s.DistributorId, s.CustomerId, i.BrandId,
           SUM(CASE WHEN s.VoucherDate >= @MonthFrom THEN s.SaleQuantity * s.PriceToStockiest ELSE 0 END) AS MonthValue,
           SUM(s.SaleQuantity * s.PriceToStockiest) AS YearValue, MAX(s.VoucherDate) AS LastDate
    INTO #WallBaySales
    FROM Sales s
    INNER JOIN #Dealers t ON t.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.CustomerId IN (SELECT CustomerId FROM PWallBay)
      AND s.VoucherDate >= @YearFrom AND s.VoucherDate < DATEADD(day, 1, @Date)
    GROUP BY s.DistributorId, s.CustomerId, i.BrandId

    IF @Consolidated = 0
        SELECT 'Max Invoice Date' AS TableName
        UNION ALL SELECT 'Wallbay Market Share'
        UNION ALL SELECT 'Wallbay Other Metrics'

    SELECT REPLACE(CONVERT(varchar(11), MAX(LastDate), 106), ' ', '-') AS MaxInvoiceDate FROM #WallBaySales

    SELECT d.Distributor, c.Party AS Outlet, MAX(i.Brand) AS Brand, CAST(t.MonthValue AS numeric(18,2)) AS [MTD_Value],
           CAST(ROUND(t.MonthValue * 100.0 / NULLIF(a.MonthValue, 0), 2) AS numeric(18,2)) AS [MTD_Share %],
           CAST(t.YearValue AS numeric(18,2)) AS [YTD_Value],
           CAST(ROUND(t.YearValue * 100.0 / NULLIF(a.YearValue, 0), 2) AS numeric(18,2)) AS [YTD_Share %]
    FROM #WallBaySales t
    INNER JOIN (SELECT DistributorId, CustomerId, SUM(MonthValue) AS MonthValue, SUM(YearValue) AS YearValue FROM #WallBaySales GROUP BY DistributorId, CustomerId) a
        ON a.DistributorId = t.DistributorId AND a.CustomerId = t.CustomerId
    INNER JOIN PDistributor d ON d.DistributorId = t.DistributorId
    INNER JOIN PCustomer c ON c.CustomerId = t.CustomerId
    INNER JOIN PItem i ON i.BrandId = t.BrandId
    GROUP BY d.Distributor, c.Party, t.BrandId, t.MonthValue, a.MonthValue, t.YearValue, a.YearValue
    ORDER BY d.Distributor, Outlet, Brand

    SELECT c.DefaultDistributorId AS DistributorId, w.CustomerId, w.WallBays, w.WallBaySize,
           (SELECT SUM(s.MonthValue) FROM #WallBaySales s WHERE s.DistributorId = c.DefaultDistributorId AND s.CustomerId = w.CustomerId) AS MonthValue,
           (SELECT SUM(s.YearValue) FROM #WallBaySales s WHERE s.DistributorId = c.DefaultDistributorId AND s.CustomerId = w.CustomerId) AS YearValue
    INTO #WallBays
    FROM (SELECT CustomerId, COUNT(*) AS WallBays, SUM(ISNULL(WallBaySize, 0)) AS WallBaySize FROM PWallBay GROUP BY CustomerId) w
    INNER JOIN PCustomer c ON c.CustomerId = w.CustomerId
    INNER JOIN #Dealers t ON t.DistributorId = c.DefaultDistributorId

    SELECT d.Distributor, SUM(w.WallBays) AS [Wall Bays], SUM(w.WallBaySize) AS [Wall Bay Size -Sq Feet],
           SUM(CASE WHEN w.MonthValue <> 0 THEN 1 ELSE 0 END) AS [MTD_Billed], CAST(ISNULL(SUM(w.MonthValue), 0) AS numeric(18,2)) AS [MTD_Value],
           SUM(CASE WHEN w.YearValue IS NOT NULL THEN 1 ELSE 0 END) AS [YTD_Billed], CAST(ISNULL(SUM(w.YearValue), 0) AS numeric(18,2)) AS [YTD_Value]
    FROM #WallBays w
    INNER JOIN PDistributor d ON d.DistributorId = w.DistributorId
    GROUP BY d.DistributorId, d.Distributor
    ORDER BY d.Distributor
END
