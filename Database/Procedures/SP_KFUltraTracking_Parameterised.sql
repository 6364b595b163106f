-- New brand tracking (BrandLaunching): the launch outlets of the chosen items (@ItemIds: their ids quoted, comma
-- separated) of brand @BrandId, i.e. the customers of the user's distributors (fnGetDistributorsOfUser) that bought
-- any of them from @FromDate to @ToDate ('dd-MMM-yyyy'), one row for each value of the customer's fields that @Rows
-- names (control ids, comma separated: PARTY, PARTYCODE, AREA, CUSTOMERCLASS, LICENCETYPE, LICENCENO, OCTROIZONE),
-- ordered by @OrderBy's. Columns: those fields (named by their ids), then each item's quantity (Sales.SaleQuantity)
-- and the TOTAL of the items, in groups that Export_Master_ExcelKFUTrackingPara heads: INI_<from month>_<to month>_
-- <item> (bought in the period), REP_<from month>_<to month>_<item> (bought in the period after the customer's first
-- bill of the item: the repeat), and REPT<month>_<year>_<item> for each of the @Months months after @ToDate's.
CREATE PROCEDURE SP_KFUltraTracking_Parameterised
    @UserId varchar(15),
    @BrandId varchar(15),
    @ItemIds varchar(max),
    @Rows varchar(max),
    @OrderBy varchar(max),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Months int,
    @Criteria varchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @MonthStart datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @MonthStart = DATEADD(month, 1, DATEADD(day, 1 - DAY(DATEADD(day, -1, @To)), DATEADD(day, -1, @To)))

    SELECT s.CustomerId, s.ItemId, s.VoucherDate, ISNULL(s.SaleQuantity, 0) AS Qty
    INTO #KfuSales
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE i.BrandId = @BrandId AND CHARINDEX('''' + s.ItemId + '''', @ItemIds) > 0
      AND s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@UserId))
      AND s.VoucherDate >= @From AND s.VoucherDate < DATEADD(month, @Months, @MonthStart)

    SELECT CustomerId, ItemId, MIN(VoucherDate) AS FirstDate
    INTO #KfuFirst
    FROM #KfuSales
    WHERE VoucherDate < @To
    GROUP BY CustomerId, ItemId

    -- The row fields, as @Rows and @OrderBy name them.
    DECLARE @Select nvarchar(max) = '', @Group nvarchar(max) = '', @Order nvarchar(max) = '', @List varchar(max), @Id varchar(50),
            @Field nvarchar(100), @Pos int, @Pass int = 0
    WHILE @Pass < 2
    BEGIN
        SET @List = CASE WHEN @Pass = 0 THEN @Rows ELSE @OrderBy END + ','
        WHILE LEN(@List) > 0
        BEGIN
            SET @Pos = CHARINDEX(',', @List)
            SET @Id = UPPER(LTRIM(RTRIM(SUBSTRING(@List, 1, @Pos - 1))))
            SET @List = SUBSTRING(@List, @Pos + 1, LEN(@List))
            SET @Field = CASE @Id WHEN 'PARTY' THEN 'c.Party' WHEN 'PARTYCODE' THEN 'c.ERPCode' WHEN 'AREA' THEN 'c.Area'
                                  WHEN 'CUSTOMERCLASS' THEN 'c.CustomerClass' WHEN 'LICENCETYPE' THEN 'c.LICENCETYPE'
                                  WHEN 'LICENCENO' THEN 'c.LICENCENO' WHEN 'OCTROIZONE' THEN 'c.OctroiZone' END
            IF @Field IS NOT NULL AND @Pass = 0 AND CHARINDEX(@Field + ',', @Group + ',') = 0
            BEGIN
                SET @Select = @Select + 'ISNULL(' + @Field + ', '''') AS ' + QUOTENAME(@Id) + ', '
                SET @Group = @Group + ', ' + @Field
            END
            IF @Field IS NOT NULL AND @Pass = 1 AND CHARINDEX(@Field + ',', @Group + ',') > 0
                SET @Order = @Order + ', ' + @Field
        END
        SET @Pass = @Pass + 1
    END

    -- One column an item and a TOTAL, in each group.
    DECLARE @Columns nvarchar(max) = '', @ItemId varchar(15), @Item varchar(200), @Head nvarchar(100), @When nvarchar(max), @K int = 0,
            @Start datetime
    SET @Head = CAST(MONTH(@From) AS varchar(2)) + '_' + CAST(MONTH(DATEADD(day, -1, @To)) AS varchar(2)) + '_'
    WHILE @K < @Months + 2
    BEGIN
        SET @Start = DATEADD(month, @K - 2, @MonthStart)
        SET @When = CASE @K WHEN 0 THEN 's.VoucherDate < @To' WHEN 1 THEN 's.VoucherDate < @To AND s.VoucherDate > f.FirstDate'
                            ELSE 's.VoucherDate >= ''' + CONVERT(varchar(30), @Start, 126) + ''' AND s.VoucherDate < '''
                                 + CONVERT(varchar(30), DATEADD(month, 1, @Start), 126) + '''' END
        DECLARE Items CURSOR FOR
            SELECT m.Id, m.Name FROM ItemMaster m WHERE CHARINDEX('''' + m.Id + '''', @ItemIds) > 0 ORDER BY m.DisplayOrder, m.Name
        OPEN Items
        FETCH NEXT FROM Items INTO @ItemId, @Item
        WHILE @@FETCH_STATUS = 0
        BEGIN
            SET @Columns = @Columns + ', CAST(SUM(CASE WHEN s.ItemId = ''' + @ItemId + ''' AND ' + @When + ' THEN s.Qty ELSE 0 END) AS numeric(18, 2)) AS '
                           + QUOTENAME(CASE @K WHEN 0 THEN 'INI_' + @Head WHEN 1 THEN 'REP_' + @Head
                                       ELSE 'REPT' + CAST(MONTH(@Start) AS varchar(2)) + '_' + CAST(YEAR(@Start) AS varchar(4)) + '_' END + @Item)
            FETCH NEXT FROM Items INTO @ItemId, @Item
        END
        CLOSE Items
        DEALLOCATE Items
        SET @Columns = @Columns + ', CAST(SUM(CASE WHEN ' + @When + ' THEN s.Qty ELSE 0 END) AS numeric(18, 2)) AS '
                       + QUOTENAME(CASE @K WHEN 0 THEN 'INI_TOTAL' WHEN 1 THEN 'REP_TOTAL'
                                   ELSE 'REPT' + CAST(MONTH(@Start) AS varchar(2)) + '_' + CAST(YEAR(@Start) AS varchar(4)) + '_TOTAL' END)
        SET @K = @K + 1
    END

    DECLARE @Sql nvarchar(max) = 'SELECT ' + @Select + SUBSTRING(@Columns, 3, LEN(@Columns)) + '
        FROM #KfuSales s
        INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
        LEFT JOIN #KfuFirst f ON f.CustomerId = s.CustomerId AND f.ItemId = s.ItemId
        WHERE s.CustomerId IN (SELECT CustomerId FROM #KfuFirst)'
        + CASE WHEN @Group <> '' THEN ' GROUP BY ' + SUBSTRING(@Group, 3, LEN(@Group)) ELSE '' END
        + CASE WHEN @Order <> '' THEN ' ORDER BY ' + SUBSTRING(@Order, 3, LEN(@Order)) ELSE '' END
    EXEC sp_executesql @Sql, N'@To datetime', @To

    DROP TABLE #KfuSales
    DROP TABLE #KfuFirst
END
