-- Order fulfilment (284's OrderFullfilment, shown by 029's report viewer Test.aspx or exported): the salesmen's orders
-- (SelrarenOrderMaster, its items in SelrarenOrderDetails) that the condition stored under @WhereId in
-- STOREDPROCEDUREWHERECLAUSE keeps (the page's period on ExpectedDeliveryDate or CurrentDateTime and its filters on
-- PCustomer, PItem and PDistributor; its double quotes are strings' quotes), taken by the salesmen of @ExecutiveId
-- (comma separated user ids; '' all), summed in a row a combination of the @RowGroup controls (comma separated
-- ReportControlMaster parameters: SALESMAN, PARTY, DISTRIBUTOR, DEALERCODE, ITEM, ITEMALIAS, MONTH, a customer group
-- (PCustomer's column of that name) or an item classification (PItem's)), with, when @MonthwiseSplit is set, the month
-- of the date chosen (@chkDispatchDate: the expected delivery, else the order's date) after them; then the quantity
-- ordered (LargeUnit cases of PItem.BPC and SmallUnit), dispatched (SmallDispatchQuanity), pending and the percentage
-- dispatched. @QtyValueRate 2 gives them in cases, else in units. A GRANDTOTAL row closes the table. @UserId, @Frdt and
-- @Todt are who ran it and the period, which the stored condition already holds.
CREATE PROCEDURE prOrderFullfilment
    @RowGroup varchar(max),
    @UserId varchar(15),
    @WhereId varchar(50),
    @MonthwiseSplit bit,
    @chkDispatchDate bit,
    @Frdt varchar(30),
    @Todt varchar(30),
    @QtyValueRate varchar(10),
    @ExecutiveId varchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Where nvarchar(max), @From nvarchar(max), @List varchar(max), @c varchar(100), @p int, @e nvarchar(400),
        @l nvarchar(200), @Sel nvarchar(max), @Group nvarchar(max), @Names nvarchar(max), @Grand nvarchar(max),
        @Order nvarchar(max), @Div nvarchar(100), @Vals nvarchar(max), @sql nvarchar(max)

    SELECT @Where = WhereClause FROM StoredProcedureWhereClause WHERE Id = @WhereId
    SET @Where = LTRIM(RTRIM(REPLACE(ISNULL(@Where, ''), '"', '''')))
    IF UPPER(LEFT(@Where, 5)) = 'WHERE' SET @Where = SUBSTRING(@Where, 6, LEN(@Where))
    IF LTRIM(@Where) = '' SET @Where = N' WHERE 1 = 1' ELSE SET @Where = N' WHERE ' + @Where
    IF ISNULL(@ExecutiveId, '') <> ''
        SET @Where = @Where + N' AND '',' + REPLACE(@ExecutiveId, '''', '''''') + N','' LIKE ''%,'' + SelrarenOrderMaster.UserId + '',%'''

    SET @From = N' FROM SelrarenOrderMaster
        INNER JOIN SelrarenOrderDetails ON SelrarenOrderDetails.OrderId = SelrarenOrderMaster.Id
        INNER JOIN PItem ON PItem.ItemId = SelrarenOrderDetails.ItemId
        LEFT JOIN PCustomer ON PCustomer.CustomerId = RIGHT(''000000000000000'' + CAST(SelrarenOrderMaster.EntityId AS varchar(15)), 15)
        LEFT JOIN PDistributor ON PDistributor.DistributorId = RIGHT(''000000000000000'' + CAST(SelrarenOrderMaster.DefaultDistributorId AS varchar(15)), 15)
        LEFT JOIN UserMaster ON UserMaster.Id = SelrarenOrderMaster.UserId'

    -- The rows' controls: each one's value (E) and heading (L).
    CREATE TABLE #Ctl (Seq int, E nvarchar(400), L nvarchar(200))
    SET @List = UPPER(LTRIM(RTRIM(ISNULL(@RowGroup, '')))) + ','
    SET @p = 0
    WHILE CHARINDEX(',', @List) > 0
    BEGIN
        SET @c = LTRIM(RTRIM(LEFT(@List, CHARINDEX(',', @List) - 1)))
        SET @List = SUBSTRING(@List, CHARINDEX(',', @List) + 1, LEN(@List) + 1)
        IF @c <> ''
        BEGIN
            SET @e = CASE
                WHEN @c = 'SALESMAN' THEN N'ISNULL(UserMaster.Name, SelrarenOrderMaster.UserId)'
                WHEN @c = 'PARTY' THEN N'ISNULL(PCustomer.Party, '''')'
                WHEN @c = 'DISTRIBUTOR' THEN N'ISNULL(PDistributor.Distributor, '''')'
                WHEN @c = 'DEALERCODE' THEN N'ISNULL(PDistributor.ERPCode, '''')'
                WHEN @c = 'ITEM' THEN N'ISNULL(PItem.Item, PItem.ItemId)'
                WHEN @c = 'ITEMALIAS' THEN N'ISNULL(PItem.ItemAlias, '''')'
                WHEN @c = 'MONTH' THEN N'CONVERT(varchar(7), CASE WHEN ' + CAST(ISNULL(@chkDispatchDate, 1) AS nvarchar(1)) + N' = 1 THEN SelrarenOrderMaster.ExpectedDeliveryDate ELSE SelrarenOrderMaster.CurrentDateTime END, 120)'
                WHEN @c IN ('BRANCH', 'AREA', 'CUSTOMERGROUP', 'LICENCETYPE', 'CUSTOMERCLASS', 'CUSTOMERCLASS2', 'CUSTOMERSEGMENT',
                    'CUSTOMERSUBSEGMENT', 'OCTROIZONE') THEN N'ISNULL(PCustomer.' + @c + N', '''')'
                ELSE N'ISNULL(PItem.' + @c + N', '''')' END
            SET @l = ISNULL((SELECT MAX(ControlName) FROM ReportControlMaster WHERE Parameter = @c), UPPER(LEFT(@c, 1)) + LOWER(SUBSTRING(@c, 2, 100)))
            SET @p = @p + 1
            INSERT INTO #Ctl (Seq, E, L) VALUES (@p, @e, @l)
        END
    END
    IF @MonthwiseSplit = 1
        INSERT INTO #Ctl (Seq, E, L) VALUES (@p + 1, N'CONVERT(varchar(7), CASE WHEN ' + CAST(ISNULL(@chkDispatchDate, 1) AS nvarchar(1))
            + N' = 1 THEN SelrarenOrderMaster.ExpectedDeliveryDate ELSE SelrarenOrderMaster.CurrentDateTime END, 120)', N'Month')

    SET @Div = CASE WHEN @QtyValueRate = '2' THEN N' / ISNULL(NULLIF(PItem.BPC, 0), 1)' ELSE N'' END
    SET @Vals = N'SUM((ISNULL(SelrarenOrderDetails.LargeUnit, 0) * ISNULL(NULLIF(PItem.BPC, 0), 1) + ISNULL(SelrarenOrderDetails.SmallUnit, 0)) * 1.0' + @Div + N') AS Ordered, '
        + N'SUM(ISNULL(SelrarenOrderDetails.SmallDispatchQuanity, 0) * 1.0' + @Div + N') AS Dispatched'

    SET @Sel = N''
    SET @Group = N''
    SET @Names = N''
    SET @Grand = N''
    SET @Order = N'Part'
    SELECT @Sel = @Sel + E + N' AS [' + REPLACE(L, ']', ']]') + N'], ', @Group = @Group + CASE WHEN @Group = N'' THEN N'' ELSE N', ' END + E,
        @Names = @Names + N'[' + REPLACE(L, ']', ']]') + N'], ', @Order = @Order + N', [' + REPLACE(L, ']', ']]') + N']',
        @Grand = @Grand + CASE WHEN Seq = 1 THEN N'''GRANDTOTAL''' ELSE N'''''' END + N' AS [' + REPLACE(L, ']', ']]') + N'], '
    FROM #Ctl ORDER BY Seq

    SET @sql = N'SELECT 0 AS Part, ' + @Sel + @Vals + @From + @Where + CASE WHEN @Group <> N'' THEN N' GROUP BY ' + @Group ELSE N'' END
        + N' UNION ALL SELECT 1, ' + @Grand + @Vals + @From + @Where
    SET @sql = N'SELECT ' + @Names + N'Ordered, Dispatched, Ordered - Dispatched AS Pending, '
        + N'CASE WHEN Ordered = 0 THEN 0 ELSE ROUND(Dispatched * 100.0 / Ordered, 2) END AS [Fulfilment %] FROM (' + @sql + N') r ORDER BY ' + @Order
    EXEC sp_executesql @sql
    DROP TABLE #Ctl
END
