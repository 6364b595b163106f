-- Stock and sales analysis (321's ReportTransactionTrans, shown by 029's report viewer Test.aspx): the moves of @UserId's
-- distributors (fnGetDistributorOfUser) up to @ToDate: opening-stock corrections (OpeningStock), purchases (Purchases)
-- and sales (Sales), free quantities included. Each row, a combination of the @RowGroup controls (comma separated
-- ReportControlMaster parameters: DISTRIBUTOR, ITEM, or an item classification of GroupApplicability 'ITEM', PItem's
-- column of that name), holds the OPENING STOCK before @FromDate, the PURCHASE and SALES from @FromDate to @ToDate and
-- the CLOSING STOCK on @ToDate; with @ColGroup controls ('' none) these four come for each of their values (named
-- "<value> <measure>"), then the totals. @DtAmt '0' counts quantities, '1' amounts (the lines' Value, measures named
-- ... VALUE), '2' both. A GRANDTOTAL row closes the table. The rows are those that the condition stored under @WhereId
-- in STOREDPROCEDUREWHERECLAUSE keeps (the page's "pdistributor.distributorid in ('…') and PITEM.itemid in ('…') and …",
-- after "Where pitem.itemtypeid in ('…') AND" for the division chosen at log in; its trailing AND dropped; none stored:
-- every row). Headings are the controls'
-- ReportControlMaster names. @InvTP and @QtyValueRate (the unit that the page names; quantities are the items' own)
-- are accepted as the page sends them.
CREATE PROCEDURE prStockAndSales_UsingTransTable
    @RowGroup varchar(max),
    @ColGroup varchar(max),
    @WhereId varchar(50),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @DtAmt varchar(5) = '0',
    @InvTP varchar(10) = '0',
    @UserId varchar(15) = '',
    @QtyValueRate varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Where nvarchar(max), @From nvarchar(max), @List varchar(max), @c varchar(100), @p int, @n int, @e nvarchar(400),
        @l nvarchar(200), @ColKey nvarchar(max), @Sel nvarchar(max), @Group nvarchar(max), @Names nvarchar(max), @Cols nvarchar(max),
        @Grand nvarchar(max), @Order nvarchar(max), @sql nvarchar(max), @Fr nvarchar(100), @To nvarchar(100),
        @Tot nvarchar(max), @TotNames nvarchar(max)

    SELECT @Where = WhereClause FROM StoredProcedureWhereClause WHERE Id = @WhereId
    SET @Where = LTRIM(RTRIM(ISNULL(@Where, '')))
    IF UPPER(LEFT(@Where, 6)) = 'WHERE ' SET @Where = SUBSTRING(@Where, 7, LEN(@Where))
    IF UPPER(RIGHT(@Where, 3)) = 'AND' SET @Where = LEFT(@Where, LEN(@Where) - 3)
    SET @Fr = N'CONVERT(datetime, ''' + REPLACE(@FromDate, '''', '''''') + N''')'
    SET @To = N'DATEADD(day, 1, CONVERT(datetime, ''' + REPLACE(@ToDate, '''', '''''') + N'''))'
    SET @Where = N' WHERE m.MoveDate < ' + @To + N' AND m.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser('''
        + REPLACE(@UserId, '''', '''''') + N'''))' + CASE WHEN LTRIM(@Where) = '' THEN N'' ELSE N' AND ' + @Where END

    SET @From = N' FROM (SELECT DistributorId, ItemId, Date AS MoveDate, ISNULL(Stock, 0) AS Qty, ISNULL(Value, 0) AS Amt, 0 AS Kind FROM OpeningStock
        UNION ALL SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), ISNULL(Value, 0), 1 FROM Purchases
        UNION ALL SELECT DistributorId, ItemId, VoucherDate, -(ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0)), -ISNULL(Value, 0), 2 FROM Sales) m
        INNER JOIN PItem ON PItem.ItemId = m.ItemId
        LEFT JOIN PDistributor ON PDistributor.DistributorId = m.DistributorId'

    -- The controls: each one's value (E) and heading (L); rows first (Axis 0), then the columns (Axis 1).
    CREATE TABLE #Ctl (Axis int, Seq int, Ctl varchar(100), E nvarchar(400), L nvarchar(200))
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
                    WHEN 'DISTRIBUTOR' THEN N'ISNULL(PDistributor.Distributor, m.DistributorId)'
                    WHEN 'ITEM' THEN N'ISNULL(PItem.Item, m.ItemId)'
                    ELSE N'ISNULL(PItem.' + @c + N', '''')' END
                SET @l = ISNULL((SELECT MAX(ControlName) FROM ReportControlMaster WHERE Parameter = @c), UPPER(LEFT(@c, 1)) + LOWER(SUBSTRING(@c, 2, 100)))
                SET @p = @p + 1
                INSERT INTO #Ctl (Axis, Seq, Ctl, E, L) VALUES (@n, @p, @c, @e, @l)
            END
        END
        SET @n = @n + 1
    END

    -- The measures: quantities (Kind 'Q'), amounts ('A') or both, four each.
    CREATE TABLE #Msr (Seq int, Name nvarchar(50), Expr nvarchar(400))
    IF @DtAmt IN ('0', '2')
        INSERT INTO #Msr (Seq, Name, Expr) VALUES
            (1, N'OPENING STOCK', N'CASE WHEN m.MoveDate < ' + @Fr + N' THEN m.Qty ELSE 0 END'),
            (2, N'PURCHASE', N'CASE WHEN m.MoveDate >= ' + @Fr + N' AND m.Kind = 1 THEN m.Qty ELSE 0 END'),
            (3, N'SALES', N'CASE WHEN m.MoveDate >= ' + @Fr + N' AND m.Kind = 2 THEN -m.Qty ELSE 0 END'),
            (4, N'CLOSING STOCK', N'm.Qty')
    IF @DtAmt IN ('1', '2')
        INSERT INTO #Msr (Seq, Name, Expr) VALUES
            (5, N'OPENING VALUE', N'CASE WHEN m.MoveDate < ' + @Fr + N' THEN m.Amt ELSE 0 END'),
            (6, N'PURCHASE VALUE', N'CASE WHEN m.MoveDate >= ' + @Fr + N' AND m.Kind = 1 THEN m.Amt ELSE 0 END'),
            (7, N'SALES VALUE', N'CASE WHEN m.MoveDate >= ' + @Fr + N' AND m.Kind = 2 THEN -m.Amt ELSE 0 END'),
            (8, N'CLOSING VALUE', N'm.Amt')

    -- The columns across: a value of the column controls each.
    CREATE TABLE #ColVal (K nvarchar(200))
    SET @ColKey = N''
    SELECT @ColKey = @ColKey + CASE WHEN @ColKey = N'' THEN N'' ELSE N' + '' '' + ' END + E FROM #Ctl WHERE Axis = 1 ORDER BY Seq
    IF @ColKey <> N''
    BEGIN
        SET @sql = N'INSERT INTO #ColVal (K) SELECT DISTINCT ' + @ColKey + @From + @Where
        EXEC sp_executesql @sql
    END

    SET @Sel = N''
    SET @Group = N''
    SET @Names = N''
    SET @Grand = N''
    SET @Order = N'Part'
    SELECT @Sel = @Sel + E + N' AS [' + REPLACE(L, ']', ']]') + N'], ', @Group = @Group + CASE WHEN @Group = N'' THEN N'' ELSE N', ' END + E,
        @Names = @Names + N'[' + REPLACE(L, ']', ']]') + N'], ', @Order = @Order + N', [' + REPLACE(L, ']', ']]') + N']',
        @Grand = @Grand + CASE WHEN Seq = 1 THEN N'''GRANDTOTAL''' ELSE N'''''' END + N' AS [' + REPLACE(L, ']', ']]') + N'], '
    FROM #Ctl WHERE Axis = 0 ORDER BY Seq
    SET @Cols = N''
    SELECT @Cols = @Cols + N'SUM(CASE WHEN ' + @ColKey + N' = N''' + REPLACE(K, '''', '''''') + N''' THEN ' + Expr + N' ELSE 0 END) AS ['
            + REPLACE(K + N' ' + Name, ']', ']]') + N'], ',
        @Names = @Names + N'[' + REPLACE(K + N' ' + Name, ']', ']]') + N'], '
    FROM #ColVal CROSS JOIN #Msr ORDER BY K, Seq
    SET @Tot = N''
    SET @TotNames = N''
    SELECT @Tot = @Tot + CASE WHEN @Tot = N'' THEN N'' ELSE N', ' END + N'SUM(' + Expr + N') AS [' + Name + N']',
        @TotNames = @TotNames + CASE WHEN @TotNames = N'' THEN N'' ELSE N', ' END + N'[' + Name + N']'
    FROM #Msr ORDER BY Seq
    SET @Cols = @Cols + @Tot
    SET @Names = @Names + @TotNames

    SET @sql = N'SELECT 0 AS Part, ' + @Sel + @Cols + @From + @Where + CASE WHEN @Group <> N'' THEN N' GROUP BY ' + @Group ELSE N'' END
        + N' UNION ALL SELECT 1, ' + @Grand + @Cols + @From + @Where
    SET @sql = N'SELECT ' + @Names + N' FROM (' + @sql + N') r ORDER BY ' + @Order
    EXEC sp_executesql @sql
    DROP TABLE #ColVal
    DROP TABLE #Msr
    DROP TABLE #Ctl
END
