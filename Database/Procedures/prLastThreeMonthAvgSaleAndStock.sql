-- 260's Last Three Months Average Sale: the sales of each brand of each distributor of @AreaId (the area and the areas
-- below it) in the month @MonthYear ('Mar-2026', its name and year) and the two months before it, and their average: one
-- row a distributor and brand, the months' columns named 'Sale_Jan-2026' (the page heads them Sale, then the month) and
-- 'Sale_Average'. @Brand: the brand ids, quoted and comma-separated, or '0' for all; @OwnedBrand 'False' adds the
-- competitors' brands' sales (CompetitionSales). @LoginId is not used: the area is the user's choice.
CREATE PROCEDURE prLastThreeMonthAvgSaleAndStock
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

    SELECT s.DistributorId, i.BrandId, i.BrandAlias, DATEDIFF(month, @First, s.VoucherDate) AS Slot, s.SaleQuantity AS Quantity
    INTO #Sale
    FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @First AND s.VoucherDate < @End
    IF @OwnedBrand = 'False'
        INSERT INTO #Sale
        SELECT s.DistributorId, i.BrandId, i.BrandAlias, DATEDIFF(month, @First, s.VoucherDate), s.SaleQuantity
        FROM CompetitionSales s INNER JOIN PItemCompetition i ON i.ItemId = s.ItemId
        WHERE s.VoucherDate >= @First AND s.VoucherDate < @End

    DECLARE @Sql nvarchar(max) = 'SELECT d.Distributor, x.BrandAlias AS Brand'
    DECLARE @Slot int = 0
    WHILE @Slot < 3
    BEGIN
        SET @Sql = @Sql + ', CAST(SUM(CASE WHEN x.Slot = ' + CAST(@Slot AS varchar(1)) + ' THEN x.Quantity ELSE 0 END) AS numeric(18,2)) AS [Sale_'
            + LEFT(DATENAME(month, DATEADD(month, @Slot, @First)), 3) + '-' + CAST(YEAR(DATEADD(month, @Slot, @First)) AS varchar(4)) + ']'
        SET @Slot = @Slot + 1
    END
    SET @Sql = @Sql + ', CAST(SUM(x.Quantity) / 3 AS numeric(18,2)) AS [Sale_Average]
        FROM #Sale x INNER JOIN PDistributor d ON d.DistributorId = x.DistributorId
        WHERE d.AreaId IN (SELECT AreaCode FROM fnGetAreaChildren(@AreaId))
          AND (@Brand = ''0'' OR '','' + @Brand + '','' LIKE ''%,'' + x.BrandId + '',%'')
        GROUP BY d.DistributorId, d.Distributor, x.BrandId, x.BrandAlias
        ORDER BY d.Distributor, x.BrandAlias'
    EXEC sp_executesql @Sql, N'@AreaId varchar(15), @Brand varchar(max)', @AreaId = @AreaId, @Brand = @Brand

    DROP TABLE #Sale
END
