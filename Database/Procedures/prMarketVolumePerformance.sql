-- Volume performance of the distributors asked for (@DistributorIds: their ids, each in single quotes, comma-separated):
-- each distributor's sales (Sales.SaleQuantity) of each brand in each of the last twelve months, this one included.
-- Columns: REGION, DISTRIBUTOR, BRAND, then one a month named <year>_<month> (the page groups the months by year).
CREATE PROCEDURE prMarketVolumePerformance
    @UserId varchar(15),
    @DistributorIds nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ThisMonth datetime, @Month datetime, @i int, @Columns nvarchar(max) = ''
    SET @ThisMonth = DATEADD(day, 1 - DAY(GETDATE()), CAST(CONVERT(varchar(10), GETDATE(), 120) AS datetime))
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
        INNER JOIN Sales s ON s.DistributorId = d.DistributorId AND s.VoucherDate >= @From
        INNER JOIN PItem i ON i.ItemId = s.ItemId
        LEFT JOIN (SELECT DISTINCT RegionId, Region FROM AreaLevelMaster) r ON r.RegionId = d.RegionId
        WHERE CHARINDEX('''''''' + d.DistributorId + '''''''', @DistributorIds) > 0
        GROUP BY d.DistributorId, d.Distributor, i.Brand
        ORDER BY d.Distributor, i.Brand'
    SET @Month = DATEADD(month, -11, @ThisMonth)
    EXEC sp_executesql @Sql, N'@From datetime, @DistributorIds nvarchar(max)', @Month, @DistributorIds
END
