-- Depletion of a month by district (DepletionForecastReport): what the distributors under @UserAreaID (empty: all)
-- sold (Sales.SaleQuantity) from @FromDate to @ToDate, one column a distributor's district (PDistributor.District) and
-- their TOTAL. Rows as the page's drill-down reads them: each item of a brand (ITEM), then the brand's row (BRAND),
-- and after a division's brands the division's row (DIVISION). SRNO numbers the rows.
CREATE PROCEDURE prMonthwiseDepletionWithForecast
    @UserAreaID varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @UserAreaID = ISNULL(@UserAreaID, '')

    SELECT ISNULL(i.Division, '') AS Division, ISNULL(i.Brand, '') AS Brand, ISNULL(i.Item, '') AS Item,
           ISNULL(NULLIF(d.District, ''), 'OTHERS') AS District, ISNULL(s.SaleQuantity, 0) AS Qty
    INTO #Dep
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (@UserAreaID = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @UserAreaID + '%'))

    SELECT Division, Brand, 0 AS Lvl, Item, District, Qty INTO #Lines FROM #Dep
    INSERT INTO #Lines (Division, Brand, Lvl, Item, District, Qty) SELECT Division, Brand, 1, '', District, Qty FROM #Dep
    INSERT INTO #Lines (Division, Brand, Lvl, Item, District, Qty) SELECT Division, '', 2, '', District, Qty FROM #Dep

    DECLARE @Columns nvarchar(max) = '', @District varchar(100)
    DECLARE Districts CURSOR FOR SELECT DISTINCT District FROM #Dep ORDER BY District
    OPEN Districts
    FETCH NEXT FROM Districts INTO @District
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Columns = @Columns + ', CAST(SUM(CASE WHEN District = ''' + REPLACE(@District, '''', '''''') + ''' THEN Qty ELSE 0 END) AS numeric(18, 2)) AS ' + QUOTENAME(@District)
        FETCH NEXT FROM Districts INTO @District
    END
    CLOSE Districts
    DEALLOCATE Districts

    DECLARE @Sql nvarchar(max) = 'SELECT ROW_NUMBER() OVER (ORDER BY Division, CASE WHEN Lvl = 2 THEN 1 ELSE 0 END, Brand, Lvl, Item) AS SRNO,
        CASE WHEN Lvl = 2 THEN Division ELSE '''' END AS DIVISION, CASE WHEN Lvl = 1 THEN Brand ELSE '''' END AS BRAND,
        CASE WHEN Lvl = 0 THEN Item ELSE '''' END AS ITEM' + @Columns + ', CAST(SUM(Qty) AS numeric(18, 2)) AS TOTAL
        FROM #Lines
        GROUP BY Division, Brand, Lvl, Item
        ORDER BY SRNO'
    EXEC (@Sql)
END
