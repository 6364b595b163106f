-- Channelwise contribution as on @OnDate ('dd-MMM-yyyy'): the sales (Sales.SaleQuantity) of the user's customers
-- (fnGetCustomersOfUser, in the item's division) from the start of the financial year (PDate's FYear) to @OnDate (TY),
-- against the same dates a year before (LY). For each brand, two result sets: the brand (one row), then one pair of
-- rows (PERIOD '1TY', '2LY') for each value of the customers' group that @Row names (OCTROIZONE, LICENCETYPE,
-- CUSTOMERCLASS, BRANCH), with the quantity of each channel (the customer's segment), their TOTAL, and each channel's
-- share of it (SHARE%); a last pair, ZZZZGrandTotal, for all of them. A blank group or segment counts as OTHERS.
CREATE PROCEDURE prChannelwiseContribution
    @UserId varchar(15),
    @OnDate nvarchar(30),
    @Row varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @On datetime, @To datetime, @YearStart datetime, @FYear varchar(9)
    SET @On = CONVERT(datetime, @OnDate)
    SET @To = DATEADD(day, 1, @On)
    SELECT @FYear = FYear FROM PDate WHERE Date = @On
    SELECT @YearStart = MIN(Date) FROM PDate WHERE FYear = @FYear

    SELECT i.BrandId, i.Brand,
           ISNULL(NULLIF(CASE UPPER(@Row) WHEN 'OCTROIZONE' THEN c.OctroiZone WHEN 'LICENCETYPE' THEN c.LICENCETYPE
                                          WHEN 'CUSTOMERCLASS' THEN c.CustomerClass ELSE c.Branch END, ''), 'OTHERS') AS RowName,
           ISNULL(NULLIF(c.CustomerSegment, ''), 'OTHERS') AS Channel,
           CASE WHEN s.VoucherDate >= @YearStart THEN '1TY' ELSE '2LY' END AS Period,
           ISNULL(s.SaleQuantity, 0) AS Qty
    INTO #CwcSales
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE ((s.VoucherDate >= @YearStart AND s.VoucherDate < @To)
           OR (s.VoucherDate >= DATEADD(year, -1, @YearStart) AND s.VoucherDate < DATEADD(year, -1, @To)))
      AND EXISTS (SELECT 1 FROM fnGetCustomersOfUser(@UserId) u WHERE u.CustomerId = s.CustomerId AND u.DivisionId = i.DivisionId)

    SELECT DISTINCT 0 AS Seq, s.BrandId, s.RowName, p.Period
    INTO #CwcRows
    FROM #CwcSales s, (SELECT '1TY' AS Period UNION ALL SELECT '2LY') p
    INSERT INTO #CwcRows (Seq, BrandId, RowName, Period)
    SELECT DISTINCT 1, s.BrandId, 'ZZZZGrandTotal', p.Period
    FROM #CwcSales s, (SELECT '1TY' AS Period UNION ALL SELECT '2LY') p

    DECLARE @Columns nvarchar(max) = '', @Shares nvarchar(max) = '', @Channel varchar(100), @Sum nvarchar(max)
    DECLARE Channels CURSOR FOR SELECT DISTINCT Channel FROM #CwcSales ORDER BY Channel
    OPEN Channels
    FETCH NEXT FROM Channels INTO @Channel
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Sum = 'SUM(CASE WHEN s.Channel = ''' + REPLACE(@Channel, '''', '''''') + ''' THEN s.Qty ELSE 0 END)'
        SET @Columns = @Columns + ', CAST(' + @Sum + ' AS numeric(18, 2)) AS ' + QUOTENAME(@Channel)
        SET @Shares = @Shares + ', CASE WHEN SUM(ISNULL(s.Qty, 0)) <> 0 THEN CAST(ROUND(100.0 * ' + @Sum + ' / SUM(s.Qty), 2) AS numeric(18, 2)) ELSE 0 END AS '
                    + QUOTENAME(@Channel + ' SHARE%')
        FETCH NEXT FROM Channels INTO @Channel
    END
    CLOSE Channels
    DEALLOCATE Channels

    DECLARE @Sql nvarchar(max) = 'SELECT r.RowName AS [ROW], r.Period AS PERIOD' + @Columns + ', CAST(SUM(ISNULL(s.Qty, 0)) AS numeric(18, 2)) AS TOTAL' + @Shares + '
        FROM #CwcRows r
        LEFT JOIN #CwcSales s ON s.BrandId = r.BrandId AND s.Period = r.Period AND (r.Seq = 1 OR s.RowName = r.RowName)
        WHERE r.BrandId = @BrandId
        GROUP BY r.Seq, r.RowName, r.Period
        ORDER BY r.Seq, r.RowName, r.Period'

    DECLARE @BrandId varchar(15), @Brand varchar(100)
    DECLARE Brands CURSOR FOR SELECT BrandId, MAX(Brand) FROM #CwcSales GROUP BY BrandId ORDER BY MAX(Brand)
    OPEN Brands
    FETCH NEXT FROM Brands INTO @BrandId, @Brand
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SELECT @Brand AS BRAND
        EXEC sp_executesql @Sql, N'@BrandId varchar(15)', @BrandId
        FETCH NEXT FROM Brands INTO @BrandId, @Brand
    END
    CLOSE Brands
    DEALLOCATE Brands

    DROP TABLE #CwcRows
    DROP TABLE #CwcSales
END
