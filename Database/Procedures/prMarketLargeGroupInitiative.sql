-- Large group market initiative (MarketPerformanceReports, 103): the outlets of the customer classes and octroi zones
-- asked for (@CustomerClassIds, @OctroiZoneIds: ids quoted, comma separated; the page wraps each list in double quotes)
-- of the distributors asked for (@DistributorIds, the same; none means all that @WhereClause, the page's region filter
-- on PDistributor, lets through), in @ToDate's month and year up to that day. For each distributor and customer class:
-- its active outlets of the class in those zones (PCustomer.DefaultDistributorId), and how many outlets of the class in
-- those zones it billed and for how much (SaleQuantity * PriceToStockiest). Answers the list of tables (their titles;
-- not when @Consolidated, as prConsolidatedReport asks), the last invoice date, and the table.
CREATE PROCEDURE prMarketLargeGroupInitiative
    @LoginId varchar(15),
    @DistributorIds varchar(max),
    @CustomerClassIds varchar(max),
    @OctroiZoneIds varchar(max),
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

    SELECT CustomerId, CustomerClassId, CustomerClass, DefaultDistributorId, IsActive
    INTO #Outlets
    FROM PCustomer
    WHERE CHARINDEX('''' + CustomerClassId + '''', @CustomerClassIds) > 0
      AND CHARINDEX('''' + OctroiZoneId + '''', @OctroiZoneIds) > 0

    SELECT s.DistributorId, o.CustomerClassId, s.CustomerId,
           SUM(CASE WHEN s.VoucherDate >= @MonthFrom THEN s.SaleQuantity * s.PriceToStockiest ELSE 0 END) AS MonthValue,
           SUM(s.SaleQuantity * s.PriceToStockiest) AS YearValue, MAX(s.VoucherDate) AS LastDate
    INTO #Billed
    FROM Sales s
    INNER JOIN #Dealers t ON t.DistributorId = s.DistributorId
    INNER JOIN #Outlets o ON o.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @YearFrom AND s.VoucherDate < DATEADD(day, 1, @Date)
    GROUP BY s.DistributorId, o.CustomerClassId, s.CustomerId

    IF @Consolidated = 0
        SELECT 'Max Invoice Date' AS TableName
        UNION ALL SELECT 'Large Group Market Initiative'

    SELECT REPLACE(CONVERT(varchar(11), MAX(LastDate), 106), ' ', '-') AS MaxInvoiceDate FROM #Billed

    SELECT DistributorId, CustomerClassId INTO #Groups FROM #Billed
    UNION SELECT o.DefaultDistributorId, o.CustomerClassId FROM #Outlets o INNER JOIN #Dealers t ON t.DistributorId = o.DefaultDistributorId WHERE o.IsActive = 1

    SELECT d.Distributor, (SELECT MAX(o.CustomerClass) FROM #Outlets o WHERE o.CustomerClassId = g.CustomerClassId) AS [Customer Class],
           (SELECT COUNT(*) FROM #Outlets o WHERE o.DefaultDistributorId = g.DistributorId AND o.CustomerClassId = g.CustomerClassId AND o.IsActive = 1) AS Outlets,
           (SELECT COUNT(*) FROM #Billed b WHERE b.DistributorId = g.DistributorId AND b.CustomerClassId = g.CustomerClassId AND b.MonthValue <> 0) AS [MTD_Billed],
           (SELECT CAST(ISNULL(SUM(b.MonthValue), 0) AS numeric(18,2)) FROM #Billed b WHERE b.DistributorId = g.DistributorId AND b.CustomerClassId = g.CustomerClassId) AS [MTD_Value],
           (SELECT COUNT(*) FROM #Billed b WHERE b.DistributorId = g.DistributorId AND b.CustomerClassId = g.CustomerClassId) AS [YTD_Billed],
           (SELECT CAST(ISNULL(SUM(b.YearValue), 0) AS numeric(18,2)) FROM #Billed b WHERE b.DistributorId = g.DistributorId AND b.CustomerClassId = g.CustomerClassId) AS [YTD_Value]
    FROM #Groups g
    INNER JOIN PDistributor d ON d.DistributorId = g.DistributorId
    ORDER BY d.Distributor, [Customer Class]
END
