-- Sales analysis: the distributors' sales (Sales) of @UserId's distributors (fnGetDistributorOfUser) summed in a
-- row a combination of the @RowGroup controls (comma separated: DISTRIBUTOR, DEALERCODE, VOUCHER, DATE, ITEM,
-- ITEMALIAS, ITEMCODE, ITEMSIZE, PARTY/CUSTOMER, AREA, ROUTE, or a classification of GroupApplicability: ITEM ones
-- are PItem's <GroupId> columns, the others PCustomer's) and, across, a column a value of the @ColGroup controls
-- (MONTH, WEEK (of the month), YEAR, DATE or any row control; '' none), named "{sort key}label" (the sales analysis
-- pages cut the braces off), then TOTAL. The rows are those that the condition stored under @WhereId in
-- STOREDPROCEDUREWHERECLAUSE keeps ("WHERE VoucherDate>="01/Apr/2024" and ..."; its double quotes are strings'
-- quotes; tables Sales, PDistributor, PCustomer, PItem by name; none stored: every date).
-- @DataClause: SALE (the sale quantity), FREE (the free quantity), else both; @HavingClause: a condition on a row's
-- TOTAL ('>0'); @TopClause: the first n rows; @OrderClause '1': the largest TOTAL first, else by @OrderBy's control
-- (the first row control when '') and the other row controls; @SubTotal: a control of the rows (then the others),
-- after whose every value a row with SUBTOTAL in the other row columns sums it. A GRANDTOTAL row closes the table.
-- @Active / @Transfer '1' or '2': only the active / transferred customers, or only the others. @QtyValueRate is the
-- unit that the page names (quantities are the items' own); @InvTP, @ExecutiveId, @AdditionalDetails,
-- @IncludeDateValidation, @IncludePromotion, @SalesDataFor, @FromRPT and @AreaFilterIds are accepted as the callers
-- send them. @CountOutlets 1 (prWODAnalysis): the outlets that bought, distinct customers whose measure is above 0, in
-- place of the summed measure (a sub total and the grand total count an outlet once).
CREATE PROCEDURE prSalesAnalysis
    @RowGroup varchar(max),
    @ColGroup varchar(max),
    @WhereId varchar(50),
    @OrderClause varchar(10),
    @HavingClause varchar(max),
    @DataClause varchar(50),
    @UserId varchar(15),
    @InvTP varchar(10) = '0',
    @TopClause varchar(10) = '',
    @SubTotal varchar(max) = '',
    @OrderBy varchar(max) = '',
    @QtyValueRate varchar(15) = '0',
    @ExecutiveId nvarchar(max) = '',
    @Transfer varchar(5) = '',
    @Active varchar(5) = '',
    @AdditionalDetails bit = 0,
    @IncludeDateValidation bit = 0,
    @IncludePromotion bit = 0,
    @SalesDataFor varchar(10) = '',
    @FromRPT bit = 0,
    @AreaFilterIds nvarchar(max) = '',
    @CountOutlets bit = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Where nvarchar(max), @From nvarchar(max), @Measure nvarchar(200), @Total nvarchar(400), @List varchar(max), @c varchar(100), @p int,
        @e nvarchar(400), @k nvarchar(400), @l nvarchar(200), @n int, @Cols nvarchar(max), @Sel nvarchar(max), @Group nvarchar(max),
        @Sub nvarchar(max), @SubCol nvarchar(400), @Order nvarchar(max), @Names nvarchar(max), @Grand nvarchar(max), @sql nvarchar(max),
        @ColKey nvarchar(max), @ColLabel nvarchar(max), @Key nvarchar(200), @Label nvarchar(200)

    SELECT @Where = WhereClause FROM StoredProcedureWhereClause WHERE Id = @WhereId
    SET @Where = LTRIM(REPLACE(ISNULL(@Where, ''), '"', ''''))
    IF @Where = '' SET @Where = N'WHERE 1 = 1'
    ELSE IF UPPER(LEFT(@Where, 5)) <> 'WHERE' SET @Where = N'WHERE ' + @Where
    SET @Where = @Where + N' AND Sales.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(''' + REPLACE(@UserId, '''', '''''') + N'''))'
        + CASE ISNULL(@Active, '') WHEN '1' THEN N' AND PCustomer.IsActive = 1' WHEN '2' THEN N' AND ISNULL(PCustomer.IsActive, 0) = 0' ELSE N'' END
        + CASE ISNULL(@Transfer, '') WHEN '1' THEN N' AND PCustomer.Transfer = 1' WHEN '2' THEN N' AND ISNULL(PCustomer.Transfer, 0) = 0' ELSE N'' END
    SET @From = N' FROM Sales LEFT JOIN PDistributor ON PDistributor.DistributorId = Sales.DistributorId
        LEFT JOIN PCustomer ON PCustomer.CustomerId = Sales.CustomerId LEFT JOIN PItem ON PItem.ItemId = Sales.ItemId '
    SET @Measure = CASE UPPER(ISNULL(@DataClause, '')) WHEN 'FREE' THEN N'ISNULL(Sales.FreeQuantity, 0)' WHEN 'SALE' THEN N'ISNULL(Sales.SaleQuantity, 0)'
        WHEN '' THEN N'ISNULL(Sales.SaleQuantity, 0)' ELSE N'ISNULL(Sales.SaleQuantity, 0) + ISNULL(Sales.FreeQuantity, 0)' END

    -- The controls: each one's value (e), sort key (k) and heading (l); rows first (Axis 0), then the columns (Axis 1).
    CREATE TABLE #Ctl (Axis int, Seq int, Ctl varchar(100), E nvarchar(400), K nvarchar(400), L nvarchar(200))
    SET @n = 0
    WHILE @n < 2
    BEGIN
        SET @List = UPPER(LTRIM(RTRIM(ISNULL(CASE WHEN @n = 0 THEN @RowGroup ELSE @ColGroup END, '')))) + ','
        SET @p = 0
        WHILE CHARINDEX(',', @List) > 0
        BEGIN
            SET @c = LTRIM(RTRIM(LEFT(@List, CHARINDEX(',', @List) - 1)))
            SET @List = SUBSTRING(@List, CHARINDEX(',', @List) + 1, LEN(@List) + 1)
            IF @c <> ''
            BEGIN
                SET @e = CASE @c
                    WHEN 'DISTRIBUTOR' THEN N'ISNULL(PDistributor.Distributor, Sales.DistributorId)'
                    WHEN 'DEALERCODE' THEN N'ISNULL(PDistributor.ERPCode, '''')'
                    WHEN 'VOUCHER' THEN N'ISNULL(Sales.VoucherNumber, '''')'
                    WHEN 'DATE' THEN N'CONVERT(varchar(11), Sales.VoucherDate, 106)'
                    WHEN 'ITEM' THEN N'ISNULL(PItem.Item, Sales.ItemId)'
                    WHEN 'ITEMALIAS' THEN N'ISNULL(PItem.ItemAlias, '''')'
                    WHEN 'ITEMCODE' THEN N'ISNULL(PItem.ERPCode, '''')'
                    WHEN 'ITEMSIZE' THEN N'ISNULL(PItem.ItemSize, '''')'
                    WHEN 'PARTY' THEN N'ISNULL(PCustomer.Party, Sales.CustomerId)'
                    WHEN 'CUSTOMER' THEN N'ISNULL(PCustomer.Party, Sales.CustomerId)'
                    WHEN 'AREA' THEN N'ISNULL(PCustomer.Area, '''')'
                    WHEN 'ROUTE' THEN N'ISNULL(PCustomer.RouteName, '''')'
                    WHEN 'MONTH' THEN N'SUBSTRING(''JanFebMarAprMayJunJulAugSepOctNovDec'', (MONTH(Sales.VoucherDate) - 1) * 3 + 1, 3) + ''-'' + CONVERT(varchar(4), YEAR(Sales.VoucherDate))'
                    WHEN 'WEEK' THEN N'''Week '' + CONVERT(varchar(1), (DAY(Sales.VoucherDate) - 1) / 7 + 1)'
                    WHEN 'YEAR' THEN N'CONVERT(varchar(4), YEAR(Sales.VoucherDate))'
                    ELSE CASE WHEN EXISTS (SELECT 1 FROM GroupApplicability WHERE Applicable = 'ITEM' AND GroupId = @c)
                        THEN N'ISNULL(PItem.' + @c + N', '''')' ELSE N'ISNULL(PCustomer.' + @c + N', '''')' END
                    END
                SET @k = CASE @c
                    WHEN 'DATE' THEN N'CONVERT(varchar(8), Sales.VoucherDate, 112)'
                    WHEN 'MONTH' THEN N'CONVERT(varchar(6), YEAR(Sales.VoucherDate) * 100 + MONTH(Sales.VoucherDate))'
                    WHEN 'WEEK' THEN N'CONVERT(varchar(1), (DAY(Sales.VoucherDate) - 1) / 7 + 1)'
                    ELSE @e END
                SET @l = CASE @c WHEN 'DEALERCODE' THEN 'Dealer Code' WHEN 'ITEMALIAS' THEN 'Item Alias' WHEN 'ITEMCODE' THEN 'Item Code'
                    WHEN 'ITEMSIZE' THEN 'Item Size' WHEN 'CUSTOMER' THEN 'Party'
                    ELSE ISNULL((SELECT MAX(ControlName) FROM ReportControlMaster WHERE ControlId = @c), UPPER(LEFT(@c, 1)) + LOWER(SUBSTRING(@c, 2, 100))) END
                SET @p = @p + 1
                INSERT INTO #Ctl (Axis, Seq, Ctl, E, K, L) VALUES (@n, @p, @c, @e, @k, @l)
            END
        END
        SET @n = @n + 1
    END

    -- The columns across: a value of the column controls each, in the order of their keys.
    CREATE TABLE #ColVal (K nvarchar(200), L nvarchar(200))
    IF EXISTS (SELECT 1 FROM #Ctl WHERE Axis = 1)
    BEGIN
        SET @ColKey = N''
        SET @ColLabel = N''
        SELECT @ColKey = @ColKey + CASE WHEN @ColKey = N'' THEN N'' ELSE N' + ''|'' + ' END + K,
            @ColLabel = @ColLabel + CASE WHEN @ColLabel = N'' THEN N'' ELSE N' + '' '' + ' END + E
        FROM #Ctl WHERE Axis = 1 ORDER BY Seq
        SET @sql = N'INSERT INTO #ColVal (K, L) SELECT DISTINCT ' + @ColKey + N', ' + @ColLabel + @From + @Where
        EXEC sp_executesql @sql
    END

    SET @Sel = N''
    SET @Group = N''
    SET @Names = N''
    SELECT @Sel = @Sel + E + N' AS [' + REPLACE(L, ']', ']]') + N'], ', @Group = @Group + CASE WHEN @Group = N'' THEN N'' ELSE N', ' END + E,
        @Names = @Names + N'[' + REPLACE(L, ']', ']]') + N'], '
    FROM #Ctl WHERE Axis = 0 ORDER BY Seq
    SET @Cols = N''
    SELECT @Cols = @Cols + CASE WHEN @CountOutlets = 1
            THEN N'COUNT(DISTINCT CASE WHEN ' + @ColKey + N' = N''' + REPLACE(K, '''', '''''') + N''' AND ' + @Measure + N' > 0 THEN Sales.CustomerId END)'
            ELSE N'SUM(CASE WHEN ' + @ColKey + N' = N''' + REPLACE(K, '''', '''''') + N''' THEN ' + @Measure + N' ELSE 0 END)' END + N' AS [{'
            + REPLACE(REPLACE(K, ']', ']]'), '}', ')') + N'}' + REPLACE(L, ']', ']]') + N'], ',
        @Names = @Names + N'[{' + REPLACE(REPLACE(K, ']', ']]'), '}', ')') + N'}' + REPLACE(L, ']', ']]') + N'], '
    FROM #ColVal ORDER BY K
    SET @Total = CASE WHEN @CountOutlets = 1 THEN N'COUNT(DISTINCT CASE WHEN ' + @Measure + N' > 0 THEN Sales.CustomerId END)' ELSE N'SUM(' + @Measure + N')' END
    SET @Cols = @Cols + @Total + N' AS TOTAL'
    SET @Names = @Names + N'TOTAL'

    -- Each row, the sub totals, the grand total: one select each, ordered by Part (0 rows and sub totals, 1 grand total).
    SET @sql = N'SELECT ' + CASE WHEN ISNUMERIC(@TopClause) = 1 THEN N'TOP ' + CONVERT(nvarchar(10), CONVERT(int, @TopClause)) + N' ' ELSE N'' END
        + N'0 AS Part, 0 AS SubRow, ' + @Sel + @Cols + @From + @Where + N' GROUP BY ' + @Group
        + CASE WHEN LTRIM(ISNULL(@HavingClause, '')) <> '' THEN N' HAVING ' + @Total + N' ' + @HavingClause ELSE N'' END
        + CASE WHEN ISNUMERIC(@TopClause) = 0 THEN N'' WHEN @OrderClause = '1' THEN N' ORDER BY TOTAL DESC' ELSE N' ORDER BY ' + @Group END
    SET @sql = N'SELECT * FROM (' + @sql + N') t'

    SET @c = UPPER(LTRIM(RTRIM(LEFT(ISNULL(@SubTotal, '') + ',', CHARINDEX(',', ISNULL(@SubTotal, '') + ',') - 1))))
    SELECT @SubCol = L FROM #Ctl WHERE Axis = 0 AND Ctl = @c
    IF @SubCol IS NOT NULL
    BEGIN
        SET @Sub = N''
        SELECT @Sub = @Sub + CASE WHEN Ctl = @c THEN E ELSE N'''SUBTOTAL''' END + N' AS [' + REPLACE(L, ']', ']]') + N'], '
        FROM #Ctl WHERE Axis = 0 ORDER BY Seq
        SET @sql = @sql + N' UNION ALL SELECT 0, 1, ' + @Sub + @Cols + @From + @Where + N' GROUP BY ' + (SELECT E FROM #Ctl WHERE Axis = 0 AND Ctl = @c)
    END
    SET @Grand = N''
    SELECT @Grand = @Grand + CASE WHEN Seq = 1 THEN N'''GRANDTOTAL''' ELSE N'''''' END + N' AS [' + REPLACE(L, ']', ']]') + N'], '
    FROM #Ctl WHERE Axis = 0 ORDER BY Seq
    SET @sql = @sql + N' UNION ALL SELECT 1, 0, ' + @Grand + @Cols + @From + @Where

    SET @Order = N'Part'
    IF @SubCol IS NOT NULL SET @Order = @Order + N', [' + REPLACE(@SubCol, ']', ']]') + N'], SubRow'
    IF @OrderClause = '1' SET @Order = @Order + N', TOTAL DESC'
    ELSE
    BEGIN
        SET @l = NULL
        SELECT @l = L FROM #Ctl WHERE Axis = 0 AND Ctl = UPPER(LTRIM(RTRIM(ISNULL(@OrderBy, ''))))
        IF @l IS NOT NULL SET @Order = @Order + N', [' + REPLACE(@l, ']', ']]') + N']'
        SELECT @Order = @Order + N', [' + REPLACE(L, ']', ']]') + N']' FROM #Ctl WHERE Axis = 0 ORDER BY Seq
    END
    SET @sql = N'SELECT ' + @Names + N' FROM (' + @sql + N') r ORDER BY ' + @Order
    EXEC sp_executesql @sql
    DROP TABLE #ColVal
    DROP TABLE #Ctl
END
