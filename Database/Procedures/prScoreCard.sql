-- 184's Score Card Summary for the month that ends on @FromDate (its last day, 'yyyy-M-d'): the sales
-- (Sales.SaleQuantity) of the user's distributors (fnGetDistributorOfUser), one row a state (the distributor's) and a
-- last row ZZTOTAL for all of them. For each brand, then for All Brands, three columns that Export_to_Excel_ScoreCard
-- groups under the brand: the state's share of the brand's month (% Contr. to all India - <brand> Vol), the month's
-- volume (<brand>:MTD Vol) and the financial year's up to the month's end (<brand>:YTD Vol, from PDate's FYear).
CREATE PROCEDURE prScoreCard
    @LoginId varchar(15),
    @FromDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @End datetime, @To datetime, @MonthStart datetime, @YearStart datetime, @FYear varchar(9)
    SET @End = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, @End)
    SET @MonthStart = DATEADD(day, 1 - DAY(@End), @End)
    SELECT @FYear = FYear FROM PDate WHERE Date = @End
    SELECT @YearStart = MIN(Date) FROM PDate WHERE FYear = @FYear

    SELECT ISNULL(NULLIF(d.State, ''), 'OTHERS') AS State, ISNULL(i.Brand, '') AS Brand,
           CASE WHEN s.VoucherDate >= @MonthStart THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END AS MTD,
           ISNULL(s.SaleQuantity, 0) AS YTD
    INTO #ScSales
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @YearStart AND s.VoucherDate < @To
      AND s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId))

    -- each brand in turn, then All Brands (every sale)
    DECLARE @Columns nvarchar(max) = '', @Brand varchar(100), @All int, @Match nvarchar(300), @Total numeric(18, 3)
    DECLARE Brands CURSOR FOR
        SELECT Brand, 0 AS AllBrands FROM (SELECT DISTINCT Brand FROM #ScSales) b
        UNION ALL SELECT 'All Brands', 1
        ORDER BY 2, 1
    OPEN Brands
    FETCH NEXT FROM Brands INTO @Brand, @All
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Match = CASE WHEN @All = 1 THEN '1 = 1' ELSE 's.Brand = N''' + REPLACE(@Brand, '''', '''''') + '''' END
        SELECT @Total = SUM(MTD) FROM #ScSales WHERE @All = 1 OR Brand = @Brand
        SET @Columns = @Columns
            + ', CAST(' + CASE WHEN ISNULL(@Total, 0) <> 0
                               THEN '100.0 * SUM(CASE WHEN ' + @Match + ' THEN s.MTD ELSE 0 END) / ' + CAST(@Total AS varchar(30))
                               ELSE '0' END + ' AS numeric(18, 2)) AS ' + QUOTENAME('% Contr. to all India - ' + @Brand + ' Vol')
            + ', CAST(SUM(CASE WHEN ' + @Match + ' THEN s.MTD ELSE 0 END) AS numeric(18, 2)) AS ' + QUOTENAME(@Brand + ':MTD Vol')
            + ', CAST(SUM(CASE WHEN ' + @Match + ' THEN s.YTD ELSE 0 END) AS numeric(18, 2)) AS ' + QUOTENAME(@Brand + ':YTD Vol')
        FETCH NEXT FROM Brands INTO @Brand, @All
    END
    CLOSE Brands
    DEALLOCATE Brands

    DECLARE @Sql nvarchar(max) = 'SELECT s.State AS STATE' + @Columns + ' FROM #ScSales s GROUP BY s.State
        UNION ALL
        SELECT ''ZZTOTAL''' + @Columns + ' FROM #ScSales s
        ORDER BY 1'
    EXEC sp_executesql @Sql

    DROP TABLE #ScSales
END
