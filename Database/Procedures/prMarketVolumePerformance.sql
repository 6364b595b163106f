-- Volume performance of the distributors asked for (@DistributorIds: their ids, each in single quotes, comma-separated):
-- each distributor's sales (Sales.SaleQuantity) of each brand in each of the last twelve months, this one included.
-- Columns: REGION, DISTRIBUTOR, BRAND, then one a month named <year>_<month> (the page groups the months by year).
-- MarketPerformanceReports (103) passes @WhereClause (its region filter on PDistributor), @ToDate and @Consolidated
-- too: then the twelve months end with @ToDate's, sales after that day are left out, no distributor chosen means all
-- the region's, and the table comes after the list of tables (their titles; not when @Consolidated, as prConsolidatedReport asks) and the last invoice date.
CREATE PROCEDURE prMarketVolumePerformance
    @UserId varchar(15),
    @DistributorIds nvarchar(max),
    @WhereClause varchar(max) = NULL,
    @ToDate varchar(20) = NULL,
    @Consolidated int = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ThisMonth datetime, @Month datetime, @i int, @Columns nvarchar(max) = '', @Date datetime, @Upto datetime = '9999-12-31'
    SET @Date = CASE WHEN ISNULL(@ToDate, '') = '' THEN GETDATE() ELSE CONVERT(datetime, @ToDate) END
    IF @ToDate IS NOT NULL SET @Upto = DATEADD(day, 1, CAST(CONVERT(varchar(10), @Date, 120) AS datetime))
    SET @ThisMonth = DATEADD(day, 1 - DAY(@Date), CAST(CONVERT(varchar(10), @Date, 120) AS datetime))
    SET @i = 11
    WHILE @i >= 0
    BEGIN
        SET @Month = DATEADD(month, -@i, @ThisMonth)
        SET @Columns = @Columns + ', CAST(SUM(CASE WHEN s.VoucherDate >= ''' + CONVERT(varchar(10), @Month, 120) + ''' AND s.VoucherDate < '''
                     + CONVERT(varchar(10), DATEADD(month, 1, @Month), 120) + ''' THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS numeric(18, 2)) AS '
                     + QUOTENAME(CAST(YEAR(@Month) AS varchar(4)) + '_' + LEFT(DATENAME(month, @Month), 3))
        SET @i = @i - 1
    END

    DECLARE @Sql nvarchar(max) = 'SELECT ISNULL(MAX(r.Region), '''') AS REGION, d.Distributor AS DISTRIBUTOR, i.Brand AS BRAND' + @Columns + '
        FROM PDistributor d
        INNER JOIN PDistributor ON PDistributor.DistributorId = d.DistributorId
        INNER JOIN Sales s ON s.DistributorId = d.DistributorId AND s.VoucherDate >= @From AND s.VoucherDate < @Upto
        INNER JOIN PItem i ON i.ItemId = s.ItemId
        LEFT JOIN (SELECT DISTINCT RegionId, Region FROM AreaLevelMaster) r ON r.RegionId = d.RegionId
        WHERE (@DistributorIds = '''' OR CHARINDEX('''''''' + d.DistributorId + '''''''', @DistributorIds) > 0) ' + ISNULL(@WhereClause, '') + '
        GROUP BY d.DistributorId, d.Distributor, i.Brand
        ORDER BY d.Distributor, i.Brand'
    SET @Month = DATEADD(month, -11, @ThisMonth)
    IF @ToDate IS NOT NULL
    BEGIN
        IF @Consolidated = 0
        SELECT 'Max Invoice Date' AS TableName
        UNION ALL SELECT 'Volume Performance'
        DECLARE @Last nvarchar(max) = 'SELECT REPLACE(CONVERT(varchar(11), MAX(s.VoucherDate), 106), '' '', ''-'') AS MaxInvoiceDate
            FROM Sales s INNER JOIN PDistributor ON PDistributor.DistributorId = s.DistributorId
            WHERE s.VoucherDate >= @From AND s.VoucherDate < @Upto
              AND (@DistributorIds = '''' OR CHARINDEX('''''''' + s.DistributorId + '''''''', @DistributorIds) > 0) ' + ISNULL(@WhereClause, '')
        EXEC sp_executesql @Last, N'@From datetime, @Upto datetime, @DistributorIds nvarchar(max)', @Month, @Upto, @DistributorIds
    END
    EXEC sp_executesql @Sql, N'@From datetime, @Upto datetime, @DistributorIds nvarchar(max)', @Month, @Upto, @DistributorIds
END
