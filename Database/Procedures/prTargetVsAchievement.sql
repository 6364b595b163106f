-- Target against achievement (170's TargetVsAchievement, shown in 029's viewer Test.aspx) between @FromDate and @ToDate.
-- @TargetOf CUSTOMER: the customers' targets (CustomerTarget) of @UserId's customers (fnGetCustomersOnly) against
-- their sales (Sales); DISTRIBUTOR: the distributors' targets (DistributorTarget) of his distributors
-- (fnGetDistributorOfUser) against their sales; SALESMAN: the targets of the salesmen under him (fnGetUserChildren), as
-- their own (SalesmanTarget, @TargetAs '0') or as their customers' (CustomerTarget of CustomerDivisionSalesman, '1'),
-- against the sales of their customers. A target counts when a day of its month (PDate's FYear and Month) is in the
-- dates; a target of a brand (no ItemId) takes the brand's division from its items. The condition the page stores under
-- @WhereId in STOREDPROCEDUREWHERECLAUSE (its double quotes are strings' quotes; PDistributor, PCustomer and PItem by
-- name; a salesman as the customers of CustomerDivisionSalesman) keeps the rows. Rows: a combination of the @RowGroup
-- controls (DISTRIBUTOR, PARTY, PARTYCODE, SALESMAN, ITEM, BRAND, DIVISION, MONTH, QUARTER, HALFYEAR, YEAR; columns
-- named by the control, UNKNOWN where a row has none); across: each value of the @ColGroup controls (the same, or
-- DISTRIBUTORALIAS, ITEMALIAS, BRANDALIAS), named "{sort key}label", then TOTAL. Figures: TARGET, ACHIEVEMENT and ACH%
-- (achievement over target); @RowCol 1: three columns a value ("...:TARGET"), 0: three rows a row (DETAILS names the
-- figure). @AreaId is taken as the page sends it.
-- 285's Target Vs Achievement Report (a distributor's or a party's targets) sends nine values and no @AreaId: its
-- LoginId, LoginAreaId, TargetIds, RowCol, Executive, State, DistributorStatus, CummulativeTarget and MainFilter, in
-- @RowGroup to @UserId. For each distributor or party (TargetMaster's TargetOf 1 or 3) of the user's (or of the chosen
-- executive's: fnGetDistributorOfUser, fnGetCustomersOnly) that the chosen targets (TargetMaster ids, comma separated)
-- hold figures for (TargetDetails' EntityId): its target (the figures' sum) and its sales (Sales) within each
-- figure's dates, with the variance and the achievement in per cent, as for its salesmen
-- (prTargetVsAchievementReportExecutiveWise); State (quoted ids, AreaLevelMaster's StateId of the distributor's or
-- party's area) and DistributorStatus ('1' active, '0' inactive, '' all) narrow the sales; the rest are accepted.
CREATE PROCEDURE prTargetVsAchievement
    @RowGroup varchar(max),
    @ColGroup varchar(max),
    @WhereId varchar(1000),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @RowCol varchar(max),
    @TargetOf varchar(20),
    @TargetAs varchar(5),
    @UserId varchar(50),
    @AreaId varchar(15) = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF @AreaId IS NULL
    BEGIN
        DECLARE @LoginId varchar(15) = @RowGroup, @Executive varchar(15) = @ToDate, @State varchar(max) = @RowCol, @Query nvarchar(max)
        SELECT m.TargetOf AS Kind, d.EntityId, COALESCE(pd.Distributor, pc.Party, d.EntityId) AS Name, d.FromDate, d.ToDate,
               ISNULL(d.Target, 0) AS Target, CAST(0 AS numeric(18, 3)) AS Achieved
        INTO #Figures
        FROM TargetDetails d INNER JOIN TargetMaster m ON m.Id = d.TargetMasterId
        LEFT JOIN PDistributor pd ON m.TargetOf = 1 AND pd.DistributorId = d.EntityId LEFT JOIN PCustomer pc ON m.TargetOf = 3 AND pc.CustomerId = d.EntityId
        WHERE CHARINDEX(',' + CAST(d.TargetMasterId AS varchar(20)) + ',', ',' + REPLACE(@WhereId, ' ', '') + ',') > 0
          AND (m.TargetOf = 1 AND d.EntityId IN (SELECT DistributorId FROM fnGetDistributorOfUser(ISNULL(NULLIF(@Executive, ''), @LoginId)))
            OR m.TargetOf = 3 AND d.EntityId IN (SELECT CustomerId FROM fnGetCustomersOnly(ISNULL(NULLIF(@Executive, ''), @LoginId))))

        UPDATE #Figures SET Achieved = ISNULL((SELECT SUM(ISNULL(sl.SaleQuantity, 0))
                           FROM Sales sl
                           INNER JOIN PDistributor p ON p.DistributorId = sl.DistributorId
                           LEFT JOIN PCustomer c ON c.CustomerId = sl.CustomerId
                           WHERE CASE WHEN #Figures.Kind = 1 THEN sl.DistributorId ELSE sl.CustomerId END = #Figures.EntityId
                             AND sl.VoucherDate >= #Figures.FromDate AND sl.VoucherDate < DATEADD(day, 1, #Figures.ToDate)
                             AND (ISNULL(@TargetOf, '') = '' OR p.IsActive = @TargetOf)
                             AND (ISNULL(@State, '') = '' OR EXISTS (SELECT 1 FROM AreaLevelMaster a WHERE a.AreaId = CASE WHEN #Figures.Kind = 1 THEN p.AreaId ELSE c.AreaId END
                                                                     AND CHARINDEX(CHAR(39) + a.StateId + CHAR(39), @State) > 0))), 0)

        -- the first column is named by whom the targets are of (DISTRIBUTOR or PARTY, as the page's Target Of names them)
        SET @Query = N'SELECT Name AS ' + CASE WHEN EXISTS (SELECT 1 FROM #Figures WHERE Kind = 1) THEN N'DISTRIBUTOR' ELSE N'PARTY' END
            + N', CAST(SUM(Target) AS numeric(18, 2)) AS TARGET, CAST(SUM(Achieved) AS numeric(18, 2)) AS ACHIEVED,
            CAST(SUM(Achieved) - SUM(Target) AS numeric(18, 2)) AS VARIANCE,
            CASE WHEN SUM(Target) <> 0 THEN CAST(ROUND(100.0 * SUM(Achieved) / SUM(Target), 2) AS numeric(18, 2)) END AS [ACH%]
            FROM #Figures GROUP BY EntityId, Name ORDER BY Name'
        EXEC sp_executesql @Query
        RETURN
    END
    DECLARE @Where nvarchar(max), @SalesmanWhere nvarchar(max), @From varchar(8), @To varchar(8), @User nvarchar(40), @Sel nvarchar(max),
        @Day nvarchar(200), @TDay nvarchar(400), @TItem nvarchar(200), @TIn nvarchar(400), @sql nvarchar(max), @List varchar(max), @c varchar(100),
        @n int, @p int, @e nvarchar(400), @k nvarchar(400), @ColKey nvarchar(max), @ColLabel nvarchar(max), @Group nvarchar(max),
        @RowSel nvarchar(max), @Cols nvarchar(max), @Fig int, @Names nvarchar(max)

    SELECT @Where = WhereClause FROM StoredProcedureWhereClause WHERE Id = @WhereId
    SET @Where = LTRIM(REPLACE(ISNULL(@Where, ''), '"', ''''))
    IF @Where = '' SET @Where = N'1 = 1'
    -- The salesmen's own targets have no customer: the salesman criterion is put on the target's salesman.
    SET @SalesmanWhere = REPLACE(@Where, 'PCustomer.CustomerId in (select CustomerId from CustomerDivisionSalesman',
        't.UserId in (select UserId from (SELECT Id AS UserId FROM UserMaster) u')
    SET @From = CONVERT(varchar(8), CONVERT(datetime, @FromDate), 112)
    SET @To = CONVERT(varchar(8), DATEADD(day, 1, CONVERT(datetime, @ToDate)), 112)
    SET @User = N'''' + REPLACE(@UserId, '''', '''''') + N''''

    CREATE TABLE #F (Distributor varchar(200), DistributorAlias varchar(200), Party varchar(100), PartyCode varchar(50),
        Salesman varchar(100), Item varchar(200), ItemAlias varchar(100), Brand varchar(100), BrandAlias varchar(100),
        Division varchar(100), Day datetime, Target numeric(18, 3), Achieved numeric(18, 3))
    SET @Sel = N'INSERT INTO #F SELECT PDistributor.Distributor, PDistributor.DistributorAlias, PCustomer.Party, PCustomer.ERPCode, U.Name, '
    SET @TItem = N'PItem.ItemId = COALESCE(t.ItemId, (SELECT MIN(i.ItemId) FROM PItem i WHERE i.BrandId = t.BrandId))'
    SET @TDay = N'(SELECT MIN(d.Date) FROM PDate d WHERE d.FYear = t.Year AND d.Month = t.Month)'
    SET @TIn = N' AND EXISTS (SELECT 1 FROM PDate d WHERE d.FYear = t.Year AND d.Month = t.Month AND d.Date >= ''' + @From + N''' AND d.Date < ''' + @To + N''')'
    SET @Day = N'CONVERT(datetime, CONVERT(varchar(8), Sales.VoucherDate, 112))'

    -- Achievement: the sales in the dates.
    SET @sql = @Sel + N'PItem.Item, PItem.ItemAlias, PItem.Brand, PItem.BrandAlias, PItem.Division, ' + @Day + N', 0, ISNULL(Sales.SaleQuantity, 0)
        FROM Sales ' + CASE WHEN @TargetOf = 'SALESMAN' THEN N'JOIN CustomerDivisionSalesman c ON c.CustomerId = Sales.CustomerId ' ELSE N'' END + N'
        LEFT JOIN PDistributor ON PDistributor.DistributorId = Sales.DistributorId LEFT JOIN PCustomer ON PCustomer.CustomerId = Sales.CustomerId
        LEFT JOIN PItem ON PItem.ItemId = Sales.ItemId LEFT JOIN UserMaster U ON U.Id = ' + CASE WHEN @TargetOf = 'SALESMAN' THEN N'c.UserId' ELSE N'NULL' END + N'
        WHERE Sales.VoucherDate >= ''' + @From + N''' AND Sales.VoucherDate < ''' + @To + N''' AND '
        + CASE @TargetOf WHEN 'SALESMAN' THEN N'c.UserId IN (SELECT UserCode FROM fnGetUserChildren(' + @User + N'))
            AND (ISNULL(c.DivisionId, '''') = '''' OR c.DivisionId = PItem.DivisionId)'
            WHEN 'DISTRIBUTOR' THEN N'Sales.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(' + @User + N'))'
            ELSE N'Sales.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(' + @User + N'))' END
        + N' AND (' + @Where + N')'
    EXEC sp_executesql @sql

    -- The targets of the months in the dates.
    SET @sql = @Sel + N'CASE WHEN t.ItemId IS NULL THEN NULL ELSE PItem.Item END, CASE WHEN t.ItemId IS NULL THEN NULL ELSE PItem.ItemAlias END,
        PItem.Brand, PItem.BrandAlias, PItem.Division, ' + @TDay + N', ISNULL(t.Quantity, 0), 0 '
        + CASE WHEN @TargetOf = 'DISTRIBUTOR' THEN N'FROM DistributorTarget t LEFT JOIN PDistributor ON PDistributor.DistributorId = t.DistributorId
            LEFT JOIN PCustomer ON 1 = 0 LEFT JOIN UserMaster U ON 1 = 0 LEFT JOIN PItem ON ' + @TItem + N'
            WHERE t.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(' + @User + N')) AND (' + @Where + N')'
        WHEN @TargetOf = 'SALESMAN' AND @TargetAs <> '1' THEN N'FROM SalesmanTarget t LEFT JOIN UserMaster U ON U.Id = t.UserId
            LEFT JOIN PDistributor ON 1 = 0 LEFT JOIN PCustomer ON 1 = 0 LEFT JOIN PItem ON PItem.ItemId = t.ItemId
            WHERE t.UserId IN (SELECT UserCode FROM fnGetUserChildren(' + @User + N')) AND (' + @SalesmanWhere + N')'
        ELSE N'FROM CustomerTarget t ' + CASE WHEN @TargetOf = 'SALESMAN' THEN N'JOIN CustomerDivisionSalesman c ON c.CustomerId = t.CustomerId
            LEFT JOIN UserMaster U ON U.Id = c.UserId ' ELSE N'LEFT JOIN UserMaster U ON 1 = 0 ' END + N'
            LEFT JOIN PCustomer ON PCustomer.CustomerId = t.CustomerId LEFT JOIN PDistributor ON PDistributor.DistributorId = PCustomer.DefaultDistributorId
            LEFT JOIN PItem ON ' + @TItem + N' WHERE '
            + CASE WHEN @TargetOf = 'SALESMAN' THEN N'c.UserId IN (SELECT UserCode FROM fnGetUserChildren(' + @User + N'))
                AND (ISNULL(c.DivisionId, '''') = '''' OR c.DivisionId = PItem.DivisionId)'
                ELSE N't.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(' + @User + N'))' END + N' AND (' + @Where + N')' END
        + @TIn
    EXEC sp_executesql @sql

    -- The controls: each one's value (E) and sort key (K); rows first (Axis 0), then the columns (Axis 1).
    CREATE TABLE #Ctl (Axis int, Seq int, Ctl varchar(100), E nvarchar(400), K nvarchar(400))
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
                    WHEN 'DISTRIBUTOR' THEN N'f.Distributor'
                    WHEN 'DISTRIBUTORALIAS' THEN N'COALESCE(NULLIF(f.DistributorAlias, ''''), f.Distributor)'
                    WHEN 'PARTY' THEN N'f.Party'
                    WHEN 'CUSTOMER' THEN N'f.Party'
                    WHEN 'PARTYCODE' THEN N'f.PartyCode'
                    WHEN 'SALESMAN' THEN N'f.Salesman'
                    WHEN 'ITEM' THEN N'f.Item'
                    WHEN 'ITEMALIAS' THEN N'COALESCE(NULLIF(f.ItemAlias, ''''), f.Item)'
                    WHEN 'BRAND' THEN N'f.Brand'
                    WHEN 'BRANDALIAS' THEN N'COALESCE(NULLIF(f.BrandAlias, ''''), f.Brand)'
                    WHEN 'DIVISION' THEN N'f.Division'
                    WHEN 'MONTH' THEN N'SUBSTRING(''JanFebMarAprMayJunJulAugSepOctNovDec'', (MONTH(f.Day) - 1) * 3 + 1, 3) + ''-'' + CONVERT(varchar(4), YEAR(f.Day))'
                    WHEN 'QUARTER' THEN N'(SELECT d.FYear + '' '' + d.Quarter FROM PDate d WHERE d.Date = f.Day)'
                    WHEN 'HALFYEAR' THEN N'(SELECT d.FYear + '' '' + d.Semister FROM PDate d WHERE d.Date = f.Day)'
                    WHEN 'YEAR' THEN N'(SELECT d.FYear FROM PDate d WHERE d.Date = f.Day)'
                    ELSE N'NULL' END
                SET @e = N'ISNULL(NULLIF(' + @e + N', ''''), ''UNKNOWN'')'
                SET @k = CASE @c WHEN 'MONTH' THEN N'CONVERT(varchar(6), YEAR(f.Day) * 100 + MONTH(f.Day))' ELSE @e END
                SET @p = @p + 1
                INSERT INTO #Ctl (Axis, Seq, Ctl, E, K) VALUES (@n, @p, @c, @e, @k)
            END
        END
        SET @n = @n + 1
    END

    -- The values across, in the order of their keys, each with its condition (C) and column name (N); TOTAL last.
    CREATE TABLE #ColVal (Seq int, K nvarchar(200), L nvarchar(200), C nvarchar(max), N nvarchar(400))
    SET @ColKey = N''
    SET @ColLabel = N''
    SELECT @ColKey = @ColKey + CASE WHEN @ColKey = N'' THEN N'' ELSE N' + ''|'' + ' END + K,
        @ColLabel = @ColLabel + CASE WHEN @ColLabel = N'' THEN N'' ELSE N' + '' '' + ' END + E
    FROM #Ctl WHERE Axis = 1 ORDER BY Seq
    IF @ColKey <> N''
    BEGIN
        SET @sql = N'INSERT INTO #ColVal (Seq, K, L) SELECT DISTINCT 0, ' + @ColKey + N', ' + @ColLabel + N' FROM #F f'
        EXEC sp_executesql @sql
    END
    UPDATE #ColVal SET C = @ColKey + N' = N''' + REPLACE(K, '''', '''''') + N'''', N = N'{' + REPLACE(K, '}', ')') + N'}' + REPLACE(L, ']', ']]')
    INSERT INTO #ColVal (Seq, K, L, C, N) VALUES (1, NULL, 'TOTAL', N'1 = 1', N'TOTAL')

    -- Each figure of each value (Fig 0 TARGET, 1 ACHIEVEMENT, 2 ACH%).
    CREATE TABLE #Expr (Seq int, K nvarchar(200), Fig int, Name varchar(20), N nvarchar(400), X nvarchar(max))
    INSERT INTO #Expr (Seq, K, Fig, Name, N, X)
    SELECT c.Seq, c.K, f.Fig, f.Name, c.N, CASE f.Fig WHEN 0 THEN N'SUM(CASE WHEN ' + c.C + N' THEN f.Target ELSE 0 END)'
            WHEN 1 THEN N'SUM(CASE WHEN ' + c.C + N' THEN f.Achieved ELSE 0 END)'
            ELSE N'CASE WHEN SUM(CASE WHEN ' + c.C + N' THEN f.Target ELSE 0 END) = 0 THEN 0 ELSE ROUND(SUM(CASE WHEN ' + c.C
                + N' THEN f.Achieved ELSE 0 END) * 100.0 / SUM(CASE WHEN ' + c.C + N' THEN f.Target ELSE 0 END), 2) END' END
    FROM #ColVal c, (SELECT 0 AS Fig, 'TARGET' AS Name UNION ALL SELECT 1, 'ACHIEVEMENT' UNION ALL SELECT 2, 'ACH%') f

    SET @RowSel = N''
    SET @Group = N''
    SET @Names = N''
    SELECT @RowSel = @RowSel + E + N' AS [' + Ctl + N'], ', @Group = @Group + CASE WHEN @Group = N'' THEN N'' ELSE N', ' END + E,
        @Names = @Names + N'[' + Ctl + N'], '
    FROM #Ctl WHERE Axis = 0 ORDER BY Seq

    IF @RowCol = 1
    BEGIN
        -- In columns: the three figures of each value side by side ("...:TARGET").
        SET @Cols = N''
        SELECT @Cols = @Cols + N', ' + X + N' AS [' + N + N':' + Name + N']' FROM #Expr ORDER BY Seq, K, Fig
        SET @sql = N'SELECT ' + LEFT(@RowSel, LEN(@RowSel) - 1) + @Cols + N' FROM #F f GROUP BY ' + @Group + N' ORDER BY ' + @Group
    END
    ELSE
    BEGIN
        -- In rows: a row a figure (DETAILS), a column a value.
        SET @sql = N''
        SET @Fig = 0
        WHILE @Fig < 3
        BEGIN
            SET @Cols = N''
            SELECT @Cols = @Cols + N', ' + X + N' AS [' + N + N']' FROM #Expr WHERE Fig = @Fig ORDER BY Seq, K
            SET @sql = @sql + CASE WHEN @Fig = 0 THEN N'' ELSE N' UNION ALL ' END + N'SELECT ' + @RowSel
                + N'''' + (SELECT MAX(Name) FROM #Expr WHERE Fig = @Fig) + N''' AS DETAILS, ' + CONVERT(nvarchar(1), @Fig) + N' AS Fig'
                + @Cols + N' FROM #F f GROUP BY ' + @Group
            SET @Fig = @Fig + 1
        END
        SET @Cols = N''
        SELECT @Cols = @Cols + N', [' + N + N']' FROM #Expr WHERE Fig = 0 ORDER BY Seq, K
        SET @sql = N'SELECT ' + @Names + N'DETAILS' + @Cols + N' FROM (' + @sql + N') r ORDER BY ' + @Names + N'Fig'
    END
    EXEC sp_executesql @sql
    DROP TABLE #Expr
    DROP TABLE #ColVal
    DROP TABLE #Ctl
    DROP TABLE #F
END
