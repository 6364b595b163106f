-- 260's Last Three Months Average Sale, its Stock choice: the closing stock of each brand of each distributor of @AreaId
-- (the area and the areas below it) at the end of the month @MonthYear ('Mar-2026', its name and year) and of the two
-- months before it (each item's last ClosingStock row in the month), and their average: one row a distributor and brand,
-- the months' columns named 'Stock_Jan-2026' (the page heads them Stock, then the month) and 'Stock_Average'. @Brand:
-- the brand ids, quoted and comma-separated, or '0' for all; @OwnedBrand 'False' adds the competitors' brands' stock
-- (CompetitionClosingStock). @LoginId is not used: the area is the user's choice.
CREATE PROCEDURE prLastMonthAvgStock
    @LoginId varchar(50),
    @AreaId varchar(15),
    @Brand varchar(max),
    @MonthYear varchar(30),
    @OwnedBrand varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Last datetime = CAST('01-' + @MonthYear AS datetime)
    DECLARE @First datetime = DATEADD(month, -2, @Last), @End datetime = DATEADD(month, 1, @Last)
    SET @Brand = REPLACE(REPLACE(ISNULL(@Brand, '0'), '''', ''), ' ', '')

    CREATE TABLE #Stock (DistributorId varchar(15), ItemId varchar(15), BrandId varchar(15), BrandAlias varchar(100), AsOn datetime, Slot int, Quantity numeric(18,3))
    INSERT INTO #Stock
    SELECT c.DistributorId, c.ItemId, i.BrandId, i.BrandAlias, c.ClosingAsOnDate, DATEDIFF(month, @First, c.ClosingAsOnDate), c.ClosingStock
    FROM ClosingStock c INNER JOIN PItem i ON i.ItemId = c.ItemId
    WHERE c.ClosingAsOnDate >= @First AND c.ClosingAsOnDate < @End
    IF @OwnedBrand = 'False'
        INSERT INTO #Stock
        SELECT c.DistributorId, c.ItemId, i.BrandId, i.BrandAlias, c.ClosingAsOnDate, DATEDIFF(month, @First, c.ClosingAsOnDate), c.ClosingStock
        FROM CompetitionClosingStock c INNER JOIN PItemCompetition i ON i.ItemId = c.ItemId
        WHERE c.ClosingAsOnDate >= @First AND c.ClosingAsOnDate < @End
    -- each item's stock of a month is its last row in the month
    DELETE FROM #Stock WHERE EXISTS (SELECT 1 FROM #Stock l WHERE l.DistributorId = #Stock.DistributorId AND l.ItemId = #Stock.ItemId
                                     AND l.Slot = #Stock.Slot AND l.AsOn > #Stock.AsOn)

    DECLARE @Sql nvarchar(max) = 'SELECT d.Distributor, x.BrandAlias AS Brand'
    DECLARE @Slot int = 0
    WHILE @Slot < 3
    BEGIN
        SET @Sql = @Sql + ', CAST(SUM(CASE WHEN x.Slot = ' + CAST(@Slot AS varchar(1)) + ' THEN x.Quantity ELSE 0 END) AS numeric(18,2)) AS [Stock_'
            + LEFT(DATENAME(month, DATEADD(month, @Slot, @First)), 3) + '-' + CAST(YEAR(DATEADD(month, @Slot, @First)) AS varchar(4)) + ']'
        SET @Slot = @Slot + 1
    END
    SET @Sql = @Sql + ', CAST(SUM(x.Quantity) / 3 AS numeric(18,2)) AS [Stock_Average]
        FROM #Stock x INNER JOIN PDistributor d ON d.DistributorId = x.DistributorId
        WHERE d.AreaId IN (SELECT AreaCode FROM fnGetAreaChildren(@AreaId))
          AND (@Brand = ''0'' OR '','' + @Brand + '','' LIKE ''%,'' + x.BrandId + '',%'')
        GROUP BY d.DistributorId, d.Distributor, x.BrandId, x.BrandAlias
        ORDER BY d.Distributor, x.BrandAlias'
    EXEC sp_executesql @Sql, N'@AreaId varchar(15), @Brand varchar(max)', @AreaId = @AreaId, @Brand = @Brand

    DROP TABLE #Stock
END
