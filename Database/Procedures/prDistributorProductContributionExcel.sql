-- 321's Distributor Product Contribution Excel: the template of the distributors of @DistList (their ids quoted and joined
-- with commas: 'id1','id2'), a row for each brand of the items linked to the distributor (ItemLink), with the
-- distributor's share of the brand (BRANDRATE) and a column for each item size, the item's share of the brand: 0 to be
-- filled in where the brand has an item of that size, NULL (the page writes N/A) where it has none. The page reads the
-- columns by place: distributor id, distributor, brand id, brand, brand share, then the sizes.
CREATE PROCEDURE prDistributorProductContributionExcel
    @DistList varchar(8000)
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT d.DistributorId, d.Distributor, i.BrandId, i.Brand, i.ItemSize
    INTO #DpcItems
    FROM PDistributor d
    INNER JOIN ItemLink l ON l.DistributorId = d.DistributorId
    INNER JOIN PItem i ON i.ItemId = l.TargetId
    WHERE CHARINDEX('''' + d.DistributorId + '''', @DistList) > 0 AND i.BrandId IS NOT NULL AND ISNULL(i.ItemSize, '') <> ''

    DECLARE @Columns nvarchar(max) = '', @Size varchar(50)
    DECLARE Sizes CURSOR FOR SELECT DISTINCT ItemSize FROM #DpcItems ORDER BY ItemSize
    OPEN Sizes
    FETCH NEXT FROM Sizes INTO @Size
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Columns = @Columns + ', MAX(CASE WHEN x.ItemSize = ''' + REPLACE(@Size, '''', '''''') + ''' THEN 0 END) AS ' + QUOTENAME(@Size)
        FETCH NEXT FROM Sizes INTO @Size
    END
    CLOSE Sizes
    DEALLOCATE Sizes

    DECLARE @Sql nvarchar(max) = 'SELECT x.DistributorId AS DISTRIBUTORID, x.Distributor AS DISTRIBUTOR, x.BrandId AS BRANDID, x.Brand AS BRAND, 0 AS BRANDRATE'
        + @Columns + ' FROM #DpcItems x GROUP BY x.DistributorId, x.Distributor, x.BrandId, x.Brand ORDER BY x.Distributor, x.Brand'
    EXEC sp_executesql @Sql

    DROP TABLE #DpcItems
END
