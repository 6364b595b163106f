-- Market share performance (MarketSharePerformance): each chosen distributor's sales (@Distributor: ids quoted,
-- comma separated) of each item, and its share of that item's sales among the chosen distributors.
-- MarketPerformanceReports (103) passes @WhereClause (its region filter on PDistributor), @ToDate and @Consolidated
-- too: then the answer is its list of tables (their titles; not when @Consolidated, as prConsolidatedReport asks), the last invoice date up to @ToDate, and each
-- distributor's sales value of each brand in @ToDate's month and year up to that day (all the region's distributors
-- when none is chosen), with its share of the brand's sales among them.
CREATE PROCEDURE prMarketSharePerformance
    @LoginId varchar(15),
    @Distributor varchar(max),
    @WhereClause varchar(max) = NULL,
    @ToDate varchar(20) = NULL,
    @Consolidated int = 0
AS
BEGIN
    IF @ToDate IS NOT NULL
    BEGIN
        DECLARE @Date datetime, @MonthFrom datetime, @YearFrom datetime
        SET @Date = CAST(CONVERT(varchar(10), CASE WHEN @ToDate = '' THEN GETDATE() ELSE CONVERT(datetime, @ToDate) END, 120) AS datetime)
        SET @MonthFrom = DATEADD(day, 1 - DAY(@Date), @Date)
        SET @YearFrom = DATEADD(month, 1 - MONTH(@MonthFrom), @MonthFrom)

        CREATE TABLE #BrandSales (DistributorId varchar(15), BrandId varchar(15), MonthValue numeric(18,2), YearValue numeric(18,2), LastDate datetime)
        DECLARE @Sql nvarchar(max) = 'INSERT INTO #BrandSales (DistributorId, BrandId, MonthValue, YearValue, LastDate)
            SELECT s.DistributorId, i.BrandId, SUM(CASE WHEN s.VoucherDate >= @MonthFrom THEN s.SaleQuantity * s.PriceToStockiest ELSE 0 END),
                   SUM(s.SaleQuantity * s.PriceToStockiest), MAX(s.VoucherDate)
            FROM Sales s
            INNER JOIN PDistributor ON PDistributor.DistributorId = s.DistributorId
            INNER JOIN PItem i ON i.ItemId = s.ItemId
            WHERE s.VoucherDate >= @YearFrom AND s.VoucherDate < DATEADD(day, 1, @Date)
              AND (@Distributor = '''' OR CHARINDEX('''''''' + s.DistributorId + '''''''', @Distributor) > 0) ' + ISNULL(@WhereClause, '') + '
            GROUP BY s.DistributorId, i.BrandId'
        EXEC sp_executesql @Sql, N'@MonthFrom datetime, @YearFrom datetime, @Date datetime, @Distributor varchar(max)', @MonthFrom, @YearFrom, @Date, @Distributor

        IF @Consolidated = 0
        SELECT 'Max Invoice Date' AS TableName
        UNION ALL SELECT 'Market Share Performance'

        SELECT REPLACE(CONVERT(varchar(11), MAX(LastDate), 106), ' ', '-') AS MaxInvoiceDate FROM #BrandSales

        SELECT d.Distributor, MAX(i.Brand) AS Brand, t.MonthValue AS [MTD_Value],
               CAST(ROUND(t.MonthValue * 100.0 / NULLIF(a.MonthValue, 0), 2) AS numeric(18,2)) AS [MTD_Share %],
               t.YearValue AS [YTD_Value],
               CAST(ROUND(t.YearValue * 100.0 / NULLIF(a.YearValue, 0), 2) AS numeric(18,2)) AS [YTD_Share %]
        FROM #BrandSales t
        INNER JOIN (SELECT BrandId, SUM(MonthValue) AS MonthValue, SUM(YearValue) AS YearValue FROM #BrandSales GROUP BY BrandId) a ON a.BrandId = t.BrandId
        INNER JOIN PDistributor d ON d.DistributorId = t.DistributorId
        INNER JOIN PItem i ON i.BrandId = t.BrandId
        GROUP BY d.Distributor, t.BrandId, t.MonthValue, a.MonthValue, t.YearValue, a.YearValue
        ORDER BY d.Distributor, Brand
        RETURN
    END

    SELECT s.DistributorId, s.ItemId, SUM(s.SaleQuantity) AS Qty, SUM(s.SaleQuantity * s.PriceToStockiest) AS Value
    INTO #Sold
    FROM Sales s
    WHERE CHARINDEX('''' + s.DistributorId + '''', @Distributor) > 0
    GROUP BY s.DistributorId, s.ItemId

    SELECT d.Distributor, i.Item, t.Qty AS [Sales_Quantity], t.Value AS [Sales_Value],
           CAST(ROUND(t.Value * 100.0 / NULLIF(a.Value, 0), 2) AS numeric(18,2)) AS [Market Share_%]
    FROM #Sold t
    INNER JOIN (SELECT ItemId, SUM(Value) AS Value FROM #Sold GROUP BY ItemId) a ON a.ItemId = t.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = t.DistributorId
    INNER JOIN PItem i ON i.ItemId = t.ItemId
    ORDER BY d.Distributor, i.Item
END
