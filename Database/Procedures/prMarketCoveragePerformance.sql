-- Coverage performance (MarketPerformanceReports, 103): for each distributor asked for (@DistributorIds: ids quoted,
-- comma separated; none means all that @WhereClause, the page's region filter on PDistributor, lets through) its
-- active outlets (PCustomer.DefaultDistributorId) and how many of them it billed in @ToDate's month and year up to
-- that day, with the share billed. Answers the list of tables (their titles; not when @Consolidated, as prConsolidatedReport asks), the last invoice date, and the table.
CREATE PROCEDURE prMarketCoveragePerformance
    @LoginId varchar(15),
    @DistributorIds varchar(max),
    @WhereClause varchar(max),
    @ToDate varchar(20),
    @Consolidated int = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Date datetime, @MonthFrom datetime, @YearFrom datetime
    SET @Date = CAST(CONVERT(varchar(10), CASE WHEN ISNULL(@ToDate, '') = '' THEN GETDATE() ELSE CONVERT(datetime, @ToDate) END, 120) AS datetime)
    SET @MonthFrom = DATEADD(day, 1 - DAY(@Date), @Date)
    SET @YearFrom = DATEADD(month, 1 - MONTH(@MonthFrom), @MonthFrom)

    CREATE TABLE #Dealers (DistributorId varchar(15))
    DECLARE @Sql nvarchar(max) = 'INSERT INTO #Dealers (DistributorId) SELECT PDistributor.DistributorId FROM PDistributor
        WHERE (@DistributorIds = '''' OR CHARINDEX('''''''' + PDistributor.DistributorId + '''''''', @DistributorIds) > 0) ' + ISNULL(@WhereClause, '')
    EXEC sp_executesql @Sql, N'@DistributorIds varchar(max)', @DistributorIds

    SELECT s.DistributorId, s.CustomerId, MAX(CASE WHEN s.VoucherDate >= @MonthFrom THEN 1 ELSE 0 END) AS InMonth, MAX(s.VoucherDate) AS LastDate
    INTO #Billed
    FROM Sales s
    INNER JOIN #Dealers t ON t.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @YearFrom AND s.VoucherDate < DATEADD(day, 1, @Date)
    GROUP BY s.DistributorId, s.CustomerId

    IF @Consolidated = 0
    SELECT 'Max Invoice Date' AS TableName
    UNION ALL SELECT 'Coverage Performance'

    SELECT REPLACE(CONVERT(varchar(11), MAX(LastDate), 106), ' ', '-') AS MaxInvoiceDate FROM #Billed

    SELECT d.Distributor,
           (SELECT COUNT(*) FROM PCustomer c WHERE c.DefaultDistributorId = d.DistributorId AND c.IsActive = 1) AS Outlets,
           (SELECT COUNT(*) FROM #Billed b WHERE b.DistributorId = d.DistributorId AND b.InMonth = 1) AS [MTD_Billed],
           (SELECT COUNT(*) FROM #Billed b WHERE b.DistributorId = d.DistributorId) AS [YTD_Billed]
    INTO #Coverage
    FROM PDistributor d
    INNER JOIN #Dealers t ON t.DistributorId = d.DistributorId

    SELECT Distributor, Outlets, [MTD_Billed], CAST(ROUND([MTD_Billed] * 100.0 / NULLIF(Outlets, 0), 2) AS numeric(18,2)) AS [MTD_Coverage %],
           [YTD_Billed], CAST(ROUND([YTD_Billed] * 100.0 / NULLIF(Outlets, 0), 2) AS numeric(18,2)) AS [YTD_Coverage %]
    FROM #Coverage
    ORDER BY Distributor
END
