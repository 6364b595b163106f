-- 170's SNOP Report: each revision of the month's sales and operations plan (CustomerTarget, TargetType 2, one revision
-- a Date: 271's AopNSnop writes a new one when a quantity changes on another day) against the month's actual sales, by
-- state (AreaLevelMaster.State of the customer) for the customers in @LoginId's areas (UserAreaMapping, AreaParentList).
-- @Month (1-12) and @Year are the calendar month and year; the plans' Year is the financial year (PDate.FYear).
-- @Criteria 'ITEM' plans by item, else by brand. Columns, as Export_to_Excel_SNOP draws them: State; for each brand (or
-- item) of the plans, named '<5-digit order><name>_', a column a revision ('yyyyMMdd-') and its 'Actuals-'; then the
-- TOTAL group ('ZZZ_<n>', each revision over all brands) and the state's actual sales ('ZZZ_Total', drawn as State
-- Total). A GRANDTOTAL row closes the table.
CREATE PROCEDURE prSNOP
    @LoginId varchar(15),
    @Month varchar(2),
    @Year varchar(4),
    @Criteria varchar(10) = 'BRAND'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @FYear varchar(9), @From datetime, @To datetime
    SELECT @FYear = MAX(FYear) FROM PDate WHERE [Year] = CONVERT(int, @Year) AND [Month] = CONVERT(int, @Month)
    SET @From = CONVERT(datetime, @Year + '-' + RIGHT('0' + @Month, 2) + '-01')
    SET @To = DATEADD(month, 1, @From)

    SELECT c.CustomerId, l.State INTO #SnopCustomers
    FROM PCustomer c INNER JOIN AreaLevelMaster l ON l.AreaId = c.AreaId
    WHERE c.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m
                       WHERE m.UserId = @LoginId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')

    SELECT 'P' AS Src, sc.State, CASE WHEN UPPER(@Criteria) = 'ITEM' THEN t.ItemId ELSE t.BrandId END AS KeyId,
           CONVERT(varchar(8), t.Date, 112) AS Revision, ISNULL(t.Quantity, 0) AS Quantity
    INTO #SnopRows
    FROM CustomerTarget t INNER JOIN #SnopCustomers sc ON sc.CustomerId = t.CustomerId
    WHERE t.TargetType = 2 AND t.Year = @FYear AND t.Month = CONVERT(int, @Month)

    SELECT DISTINCT KeyId INTO #SnopKeys FROM #SnopRows

    INSERT INTO #SnopRows (Src, State, KeyId, Revision, Quantity)
    SELECT 'A', sc.State, CASE WHEN UPPER(@Criteria) = 'ITEM' THEN s.ItemId ELSE i.BrandId END, '', ISNULL(s.SaleQuantity, 0)
    FROM Sales s INNER JOIN #SnopCustomers sc ON sc.CustomerId = s.CustomerId INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (CASE WHEN UPPER(@Criteria) = 'ITEM' THEN s.ItemId ELSE i.BrandId END) IN (SELECT KeyId FROM #SnopKeys)

    SELECT ROW_NUMBER() OVER (ORDER BY n.Name, n.KeyId) AS Seq, n.KeyId, n.Name INTO #SnopGroups
    FROM (SELECT k.KeyId, CASE WHEN UPPER(@Criteria) = 'ITEM' THEN (SELECT MAX(Item) FROM PItem WHERE ItemId = k.KeyId)
                               ELSE (SELECT MAX(Brand) FROM PItem WHERE BrandId = k.KeyId) END AS Name
          FROM #SnopKeys k) n
    SELECT ROW_NUMBER() OVER (ORDER BY r.Revision) AS Seq, r.Revision INTO #SnopRevisions
    FROM (SELECT DISTINCT Revision FROM #SnopRows WHERE Src = 'P') r

    DECLARE @Cols nvarchar(max), @g int, @r int, @Key nvarchar(100), @Name nvarchar(200), @Rev varchar(8)
    SET @Cols = ''
    SET @g = 1
    WHILE @g <= (SELECT COUNT(*) FROM #SnopGroups)
    BEGIN
        SELECT @Key = KeyId, @Name = RIGHT('0000' + CONVERT(varchar(5), Seq), 5) + ISNULL(Name, KeyId) FROM #SnopGroups WHERE Seq = @g
        SET @r = 1
        WHILE @r <= (SELECT COUNT(*) FROM #SnopRevisions)
        BEGIN
            SELECT @Rev = Revision FROM #SnopRevisions WHERE Seq = @r
            SET @Cols = @Cols + ', SUM(CASE WHEN Src = ''P'' AND KeyId = ''' + REPLACE(@Key, '''', '''''') + ''' AND Revision = ''' + @Rev
                + ''' THEN Quantity ELSE 0 END) AS [' + REPLACE(@Name, ']', ']]') + '_' + @Rev + '-]'
            SET @r = @r + 1
        END
        SET @Cols = @Cols + ', SUM(CASE WHEN Src = ''A'' AND KeyId = ''' + REPLACE(@Key, '''', '''''') + ''' THEN Quantity ELSE 0 END) AS ['
            + REPLACE(@Name, ']', ']]') + '_Actuals-]'
        SET @g = @g + 1
    END
    SET @r = 1
    WHILE @r <= (SELECT COUNT(*) FROM #SnopRevisions)
    BEGIN
        SELECT @Rev = Revision FROM #SnopRevisions WHERE Seq = @r
        SET @Cols = @Cols + ', SUM(CASE WHEN Src = ''P'' AND Revision = ''' + @Rev + ''' THEN Quantity ELSE 0 END) AS [ZZZ_' + CONVERT(varchar(5), @r) + ']'
        SET @r = @r + 1
    END
    SET @Cols = @Cols + ', SUM(CASE WHEN Src = ''A'' THEN Quantity ELSE 0 END) AS [ZZZ_Total]'

    EXEC ('SELECT * FROM (SELECT State AS [State]' + @Cols + ' FROM #SnopRows GROUP BY State'
        + ' UNION ALL SELECT ''GRANDTOTAL''' + @Cols + ' FROM #SnopRows) x'
        + ' ORDER BY CASE WHEN [State] = ''GRANDTOTAL'' THEN 1 ELSE 0 END, [State]')
END
