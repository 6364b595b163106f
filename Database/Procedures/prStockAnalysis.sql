-- Stock analysis (280's StockAnalysis, shown by 029's report viewer Test.aspx): the stock of @UserId's distributors
-- (fnGetDistributorOfUser) as on @AsOnDate, each distributor's latest closing stock (ClosingStock) of each item dated
-- on or before it, summed in a row a combination of the @RowGroup controls (comma separated ReportControlMaster
-- parameters: DISTRIBUTOR, DEALERCODE, ITEM, ITEMALIAS, ITEMCODE, ITEMSIZE, or an item classification of
-- GroupApplicability 'ITEM', PItem's column of that name) and, across, a column a value of the @ColGroup controls
-- (' ' none), then TOTAL; a GRANDTOTAL row closes the table. The rows are those that the condition stored under
-- @WhereId in STOREDPROCEDUREWHERECLAUSE keeps (the page's "itemid in ("…") and DistributorID in ("…") and …": its
-- double quotes are strings' quotes, its trailing AND dropped; none stored: every row). Headings are the controls'
-- ReportControlMaster names.
CREATE PROCEDURE prStockAnalysis
    @RowGroup varchar(max),
    @ColGroup varchar(max),
    @WhereId varchar(50),
    @AsOnDate varchar(30),
    @UserId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Where nvarchar(max), @From nvarchar(max), @List varchar(max), @c varchar(100), @p int, @n int, @e nvarchar(400),
        @l nvarchar(200), @ColKey nvarchar(max), @Sel nvarchar(max), @Group nvarchar(max), @Names nvarchar(max), @Cols nvarchar(max),
        @Grand nvarchar(max), @Order nvarchar(max), @sql nvarchar(max)

    SELECT @Where = WhereClause FROM StoredProcedureWhereClause WHERE Id = @WhereId
    SET @Where = LTRIM(RTRIM(REPLACE(ISNULL(@Where, ''), '"', '''')))
    IF UPPER(RIGHT(@Where, 3)) = 'AND' SET @Where = LEFT(@Where, LEN(@Where) - 3)
    IF UPPER(LEFT(@Where, 5)) = 'WHERE' SET @Where = SUBSTRING(@Where, 6, LEN(@Where))
    IF LTRIM(@Where) = '' SET @Where = N' WHERE 1 = 1' ELSE SET @Where = N' WHERE ' + @Where

    SET @From = N' FROM (SELECT cs.DistributorId, cs.ClosingStock AS Qty, PDistributor.Distributor, PDistributor.ERPCode AS DealerCode, PItem.*
        FROM ClosingStock cs
        INNER JOIN (SELECT DistributorId, ItemId, MAX(ClosingAsOnDate) AS AsOn FROM ClosingStock
                    WHERE ClosingAsOnDate < DATEADD(day, 1, CONVERT(datetime, ''' + REPLACE(@AsOnDate, '''', '''''') + N'''))
                      AND DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(''' + REPLACE(@UserId, '''', '''''') + N'''))
                    GROUP BY DistributorId, ItemId) l ON l.DistributorId = cs.DistributorId AND l.ItemId = cs.ItemId AND l.AsOn = cs.ClosingAsOnDate
        INNER JOIN PItem ON PItem.ItemId = cs.ItemId
        LEFT JOIN PDistributor ON PDistributor.DistributorId = cs.DistributorId) Stock'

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
                    WHEN 'DISTRIBUTOR' THEN N'ISNULL(Stock.Distributor, Stock.DistributorId)'
                    WHEN 'DEALERCODE' THEN N'ISNULL(Stock.DealerCode, '''')'
                    WHEN 'ITEM' THEN N'ISNULL(Stock.Item, Stock.ItemId)'
                    WHEN 'ITEMALIAS' THEN N'ISNULL(Stock.ItemAlias, '''')'
                    WHEN 'ITEMCODE' THEN N'ISNULL(Stock.ERPCode, '''')'
                    ELSE N'ISNULL(Stock.' + @c + N', '''')' END
                SET @l = ISNULL((SELECT MAX(ControlName) FROM ReportControlMaster WHERE Parameter = @c), UPPER(LEFT(@c, 1)) + LOWER(SUBSTRING(@c, 2, 100)))
                SET @p = @p + 1
                INSERT INTO #Ctl (Axis, Seq, Ctl, E, L) VALUES (@n, @p, @c, @e, @l)
            END
        END
        SET @n = @n + 1
    END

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
    SELECT @Cols = @Cols + N'SUM(CASE WHEN ' + @ColKey + N' = N''' + REPLACE(K, '''', '''''') + N''' THEN ISNULL(Stock.Qty, 0) ELSE 0 END) AS ['
            + REPLACE(K, ']', ']]') + N'], ',
        @Names = @Names + N'[' + REPLACE(K, ']', ']]') + N'], '
    FROM #ColVal ORDER BY K
    SET @Cols = @Cols + N'SUM(ISNULL(Stock.Qty, 0)) AS TOTAL'
    SET @Names = @Names + N'TOTAL'

    SET @sql = N'SELECT 0 AS Part, ' + @Sel + @Cols + @From + @Where + CASE WHEN @Group <> N'' THEN N' GROUP BY ' + @Group ELSE N'' END
        + N' UNION ALL SELECT 1, ' + @Grand + @Cols + @From + @Where
    SET @sql = N'SELECT ' + @Names + N' FROM (' + @sql + N') r ORDER BY ' + @Order
    EXEC sp_executesql @sql
    DROP TABLE #ColVal
    DROP TABLE #Ctl
END
