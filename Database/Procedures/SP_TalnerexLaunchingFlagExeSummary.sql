-- 321's Product Launching Report (New Brand Launching, report 1: outlet by outlet): the outlets (customers) of the
-- distributors of branch @BranchId under @UserId's areas that bought the benchmark brand @BenchBrandId from
-- @TargetFromDate to @TargetToDate or the SKU @ItemId or the YTD SKU @YtdItemId from @FromDate to @ToDate
-- ('dd-MMM-yyyy'), with a last row GRANDTOTAL (in PARTY, the third column, that the export reads as its total marker).
-- Columns, as Export_Master_ExcelProductLaunching(Html) heads them: 6 of the outlet; the benchmark's 3 (the brand's
-- average a month over the target period, <benchmark brand alias>AVG_PM; its number of purchases (days bought),
-- NOOFPUR; and the target a month, @TargetPer % of that average, <brand alias of @Brand>TRGT_PM); the SKU's quantity
-- of each month from @FromDate to @ToDate (Mon-yyyy: the caller's column count less 19); the SKU's and the YTD SKU's
-- quantity over the period (YTD<their alias>), their total (<brand>YTDVOLUME), the target of the period's months
-- (<brand>ANULTRGT), its part achieved (GROWTH, %); the current flag (FLAGSTATUS: F-60 or F-45 when the outlet last
-- bought either SKU more than 60 or 45 days before @ToDate, OK else, NIL when it never did); the number of gaps of
-- more than 45 (to 60) and of more than 60 days between its purchase days in the period (FLAG45, FLAG60) and those
-- gaps' dates (DATES45, DATES60, the flags' tooltips). @Brand is the SKU's brand alias with '-0' after it.
CREATE PROCEDURE SP_TalnerexLaunchingFlagExeSummary
    @UserId varchar(15),
    @BenchBrandId varchar(15),
    @BenchBrandAlias varchar(100),
    @ItemId varchar(15),
    @ItemAlias varchar(100),
    @YtdItemId varchar(15),
    @YtdItemAlias varchar(100),
    @TargetPer varchar(20),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @BranchId varchar(15),
    @Brand varchar(100),
    @TargetFromDate varchar(20),
    @TargetToDate varchar(20),
    @ReportId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @TFrom datetime, @TTo datetime, @Months int, @YtdMonths int, @Per numeric(18, 4)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @TFrom = CONVERT(datetime, @TargetFromDate)
    SET @TTo = DATEADD(day, 1, CONVERT(datetime, @TargetToDate))
    SET @Months = DATEDIFF(month, @TFrom, DATEADD(day, -1, @TTo)) + 1
    SET @YtdMonths = DATEDIFF(month, @From, DATEADD(day, -1, @To)) + 1
    SET @Per = CASE WHEN ISNUMERIC(@TargetPer) = 1 THEN CONVERT(numeric(18, 4), @TargetPer) ELSE 0 END
    IF CHARINDEX('-', @Brand) > 0
        SET @Brand = LEFT(@Brand, LEN(@Brand) - CHARINDEX('-', REVERSE(@Brand)))

    -- Kind: B the benchmark brand in the target period, M the SKU, Y the YTD SKU in the period.
    SELECT s.CustomerId, s.DistributorId, s.VoucherDate, ISNULL(s.SaleQuantity, 0) AS Qty,
        CASE WHEN s.ItemId = @ItemId AND s.VoucherDate >= @From AND s.VoucherDate < @To THEN 'M'
             WHEN s.ItemId = @YtdItemId AND s.VoucherDate >= @From AND s.VoucherDate < @To THEN 'Y'
             ELSE 'B' END AS Kind
    INTO #Launch
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE d.BranchId = @BranchId
      AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND s.CustomerId IS NOT NULL
      AND (((s.ItemId = @ItemId OR s.ItemId = @YtdItemId) AND s.VoucherDate >= @From AND s.VoucherDate < @To)
           OR (i.BrandId = @BenchBrandId AND s.VoucherDate >= @TFrom AND s.VoucherDate < @TTo))

    -- The outlets' purchase days of either SKU, and the gap from each to the next.
    SELECT DISTINCT CustomerId, CONVERT(datetime, CONVERT(varchar(10), VoucherDate, 120)) AS Day
    INTO #Days
    FROM #Launch WHERE Kind <> 'B'
    SELECT d.CustomerId, d.Day, (SELECT MIN(n.Day) FROM #Days n WHERE n.CustomerId = d.CustomerId AND n.Day > d.Day) AS NextDay
    INTO #Gaps
    FROM #Days d

    SELECT c.CustomerId, MIN(l.DistributorId) AS DistributorId,
        SUM(CASE WHEN l.Kind = 'B' THEN l.Qty ELSE 0 END) / @Months AS AvgPm,
        COUNT(DISTINCT CASE WHEN l.Kind = 'B' THEN CONVERT(varchar(10), l.VoucherDate, 120) END) AS NoOfPur,
        SUM(CASE WHEN l.Kind = 'M' THEN l.Qty ELSE 0 END) AS MainQty,
        SUM(CASE WHEN l.Kind = 'Y' THEN l.Qty ELSE 0 END) AS YtdQty,
        MAX(CASE WHEN l.Kind <> 'B' THEN l.VoucherDate END) AS LastDay
    INTO #Outlet
    FROM (SELECT DISTINCT CustomerId FROM #Launch) c
    INNER JOIN #Launch l ON l.CustomerId = c.CustomerId
    GROUP BY c.CustomerId

    SELECT 0 AS Seq, o.CustomerId, ISNULL(p.Party, o.CustomerId) AS Party, ISNULL(d.Distributor, '') AS Distributor,
        ISNULL(p.Area, '') AS Area, ISNULL(p.CustomerClass, '') AS CustomerClass, ISNULL(p.ERPCode, '') AS ERPCode,
        CAST(o.AvgPm AS numeric(18, 2)) AS AvgPm, o.NoOfPur, CAST(o.AvgPm * @Per / 100 AS numeric(18, 2)) AS TrgtPm,
        o.MainQty, o.YtdQty, o.MainQty + o.YtdQty AS YtdVolume, CAST(o.AvgPm * @Per / 100 * @YtdMonths AS numeric(18, 2)) AS AnulTrgt,
        CASE WHEN o.LastDay IS NULL THEN 'NIL' WHEN DATEDIFF(day, o.LastDay, DATEADD(day, -1, @To)) > 60 THEN 'F-60'
             WHEN DATEDIFF(day, o.LastDay, DATEADD(day, -1, @To)) > 45 THEN 'F-45' ELSE 'OK' END AS FlagStatus,
        (SELECT COUNT(*) FROM #Gaps g WHERE g.CustomerId = o.CustomerId AND DATEDIFF(day, g.Day, g.NextDay) > 45 AND DATEDIFF(day, g.Day, g.NextDay) <= 60) AS Flag45,
        (SELECT COUNT(*) FROM #Gaps g WHERE g.CustomerId = o.CustomerId AND DATEDIFF(day, g.Day, g.NextDay) > 60) AS Flag60,
        ISNULL((SELECT STRING_AGG(CONVERT(varchar(11), g.Day, 106) + ' - ' + CONVERT(varchar(11), g.NextDay, 106), ', ') FROM #Gaps g
                WHERE g.CustomerId = o.CustomerId AND DATEDIFF(day, g.Day, g.NextDay) > 45 AND DATEDIFF(day, g.Day, g.NextDay) <= 60), '') AS Dates45,
        ISNULL((SELECT STRING_AGG(CONVERT(varchar(11), g.Day, 106) + ' - ' + CONVERT(varchar(11), g.NextDay, 106), ', ') FROM #Gaps g
                WHERE g.CustomerId = o.CustomerId AND DATEDIFF(day, g.Day, g.NextDay) > 60), '') AS Dates60
    INTO #Rows
    FROM #Outlet o
    LEFT JOIN PCustomer p ON p.CustomerId = o.CustomerId
    LEFT JOIN PDistributor d ON d.DistributorId = o.DistributorId

    INSERT INTO #Rows (Seq, CustomerId, Party, Distributor, Area, CustomerClass, ERPCode, AvgPm, NoOfPur, TrgtPm, MainQty, YtdQty, YtdVolume,
        AnulTrgt, FlagStatus, Flag45, Flag60, Dates45, Dates60)
    SELECT 1, NULL, 'GRANDTOTAL', '', '', '', '', ISNULL(SUM(AvgPm), 0), ISNULL(SUM(NoOfPur), 0), ISNULL(SUM(TrgtPm), 0), ISNULL(SUM(MainQty), 0),
        ISNULL(SUM(YtdQty), 0), ISNULL(SUM(YtdVolume), 0), ISNULL(SUM(AnulTrgt), 0), '', ISNULL(SUM(Flag45), 0), ISNULL(SUM(Flag60), 0), '', ''
    FROM #Rows

    -- The SKU's quantity of each month of the period, a column a month.
    DECLARE @Columns nvarchar(max) = '', @Month datetime
    SET @Month = DATEADD(day, 1 - DAY(@From), @From)
    WHILE @Month < @To
    BEGIN
        SET @Columns = @Columns + ', ISNULL((SELECT SUM(l.Qty) FROM #Launch l WHERE l.Kind = ''M'' AND (r.Seq = 1 OR l.CustomerId = r.CustomerId) AND l.VoucherDate >= '''
            + CONVERT(varchar(30), @Month, 126) + ''' AND l.VoucherDate < ''' + CONVERT(varchar(30), DATEADD(month, 1, @Month), 126) + '''), 0) AS '
            + QUOTENAME(LEFT(DATENAME(month, @Month), 3) + '-' + CAST(YEAR(@Month) AS varchar(4)))
        SET @Month = DATEADD(month, 1, @Month)
    END

    DECLARE @Sql nvarchar(max) = 'SELECT CASE WHEN r.Seq = 0 THEN CAST(ROW_NUMBER() OVER (ORDER BY r.Seq, r.Distributor, r.Party) AS varchar(10)) ELSE '''' END AS SRNO,
        r.Distributor AS DISTRIBUTOR, r.Party AS PARTY, r.Area AS AREA, r.CustomerClass AS CUSTOMERCLASS, r.ERPCode AS ERPCODE,
        r.AvgPm AS ' + QUOTENAME(ISNULL(@BenchBrandAlias, '') + 'AVG_PM') + ', r.NoOfPur AS NOOFPUR, r.TrgtPm AS ' + QUOTENAME(ISNULL(@Brand, '') + 'TRGT_PM')
        + @Columns + ', r.MainQty AS ' + QUOTENAME('YTD' + ISNULL(@ItemAlias, '')) + ', r.YtdQty AS ' + QUOTENAME('YTD' + ISNULL(@YtdItemAlias, ''))
        + ', r.YtdVolume AS ' + QUOTENAME(ISNULL(@Brand, '') + 'YTDVOLUME') + ', r.AnulTrgt AS ' + QUOTENAME(ISNULL(@Brand, '') + 'ANULTRGT')
        + ', CAST(CASE WHEN r.AnulTrgt = 0 THEN 0 ELSE r.YtdVolume * 100.0 / r.AnulTrgt END AS numeric(18, 2)) AS GROWTH,
        r.FlagStatus AS FLAGSTATUS, r.Flag45 AS FLAG45, r.Flag60 AS FLAG60, r.Dates45 AS DATES45, r.Dates60 AS DATES60
        FROM #Rows r ORDER BY r.Seq, r.Distributor, r.Party'
    EXEC sp_executesql @Sql

    DROP TABLE #Launch
    DROP TABLE #Days
    DROP TABLE #Gaps
    DROP TABLE #Outlet
    DROP TABLE #Rows
END
