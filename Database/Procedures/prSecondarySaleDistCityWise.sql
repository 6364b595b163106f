-- Secondary sales as on a date (163's SecondarySalesAsOnDistributor, @ToDate as the page shows it, 'dd-MMM-yyyy'): each
-- distributor of the login's areas (UserAreaMapping under AreaParentList), city by city (AreaLevelMaster.City of its
-- area): its sales (Sales.SaleQuantity) in each of the five months before @ToDate's month, one column a month named
-- by its first day as dd-mm-yyyy (the export reads the columns at 3-7 as such dates), its target of @ToDate's month
-- (DistributorTarget of the financial year PDate gives the month), its sales from that month's first day to @ToDate
-- (ACTUAL), GROWTH (ACTUAL less the month before's sales) and ACTUAL as a % of TARGET (0 without a target). Each
-- city closes with a SUBTOTAL row and the report with a GRANDTOTAL row (in the DISTRIBUTOR column, where the export
-- looks for them).
CREATE PROCEDURE prSecondarySaleDistCityWise
    @LoginId varchar(15),
    @ToDate varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Date datetime, @MonthFrom datetime, @From datetime, @FYear varchar(9), @Month int, @sql nvarchar(max)
    SET @Date = CONVERT(datetime, @ToDate)
    SET @MonthFrom = DATEADD(day, 1 - DAY(@Date), @Date)
    SET @From = DATEADD(month, -5, @MonthFrom)
    SET @Month = MONTH(@MonthFrom)
    SELECT @FYear = MAX(FYear) FROM PDate WHERE Date = @MonthFrom

    CREATE TABLE #Dist (City varchar(100), DistributorId varchar(15), Distributor varchar(200), Code varchar(50),
        M1 numeric(18,3), M2 numeric(18,3), M3 numeric(18,3), M4 numeric(18,3), M5 numeric(18,3), Target numeric(18,3), Actual numeric(18,3))
    INSERT INTO #Dist (City, DistributorId, Distributor, Code, M1, M2, M3, M4, M5, Target, Actual)
    SELECT ISNULL(a.City, ''), p.DistributorId, p.Distributor, ISNULL(p.ERPCode, ''),
        (SELECT ISNULL(SUM(SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = p.DistributorId AND s.VoucherDate >= @From AND s.VoucherDate < DATEADD(month, 1, @From)),
        (SELECT ISNULL(SUM(SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = p.DistributorId AND s.VoucherDate >= DATEADD(month, 1, @From) AND s.VoucherDate < DATEADD(month, 2, @From)),
        (SELECT ISNULL(SUM(SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = p.DistributorId AND s.VoucherDate >= DATEADD(month, 2, @From) AND s.VoucherDate < DATEADD(month, 3, @From)),
        (SELECT ISNULL(SUM(SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = p.DistributorId AND s.VoucherDate >= DATEADD(month, 3, @From) AND s.VoucherDate < DATEADD(month, 4, @From)),
        (SELECT ISNULL(SUM(SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = p.DistributorId AND s.VoucherDate >= DATEADD(month, 4, @From) AND s.VoucherDate < @MonthFrom),
        (SELECT ISNULL(SUM(Quantity), 0) FROM DistributorTarget t WHERE t.DistributorId = p.DistributorId AND t.Year = @FYear AND t.Month = @Month),
        (SELECT ISNULL(SUM(SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = p.DistributorId AND s.VoucherDate >= @MonthFrom AND s.VoucherDate < DATEADD(day, 1, @Date))
    FROM PDistributor p
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE p.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @LoginId) AS usermultiarea
                       WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%')

    CREATE TABLE #Report (Seq int IDENTITY(1,1), City varchar(100), Distributor varchar(200), Code varchar(50),
        M1 numeric(18,3), M2 numeric(18,3), M3 numeric(18,3), M4 numeric(18,3), M5 numeric(18,3), Target numeric(18,3), Actual numeric(18,3))
    DECLARE @City varchar(100)
    DECLARE cities CURSOR FOR SELECT DISTINCT City FROM #Dist ORDER BY City
    OPEN cities
    FETCH NEXT FROM cities INTO @City
    WHILE @@FETCH_STATUS = 0
    BEGIN
        INSERT INTO #Report (City, Distributor, Code, M1, M2, M3, M4, M5, Target, Actual)
        SELECT City, Distributor, Code, M1, M2, M3, M4, M5, Target, Actual FROM #Dist WHERE City = @City ORDER BY Distributor
        INSERT INTO #Report (City, Distributor, Code, M1, M2, M3, M4, M5, Target, Actual)
        SELECT @City, 'SUBTOTAL', '', SUM(M1), SUM(M2), SUM(M3), SUM(M4), SUM(M5), SUM(Target), SUM(Actual) FROM #Dist WHERE City = @City
        FETCH NEXT FROM cities INTO @City
    END
    CLOSE cities
    DEALLOCATE cities
    INSERT INTO #Report (City, Distributor, Code, M1, M2, M3, M4, M5, Target, Actual)
    SELECT '', 'GRANDTOTAL', '', ISNULL(SUM(M1), 0), ISNULL(SUM(M2), 0), ISNULL(SUM(M3), 0), ISNULL(SUM(M4), 0), ISNULL(SUM(M5), 0), ISNULL(SUM(Target), 0), ISNULL(SUM(Actual), 0) FROM #Dist

    SET @sql = 'SELECT City AS [CITY], Distributor AS [DISTRIBUTOR], Code AS [CODE], M1 AS [' + CONVERT(varchar(10), @From, 105)
        + '], M2 AS [' + CONVERT(varchar(10), DATEADD(month, 1, @From), 105) + '], M3 AS [' + CONVERT(varchar(10), DATEADD(month, 2, @From), 105)
        + '], M4 AS [' + CONVERT(varchar(10), DATEADD(month, 3, @From), 105) + '], M5 AS [' + CONVERT(varchar(10), DATEADD(month, 4, @From), 105)
        + '], Target AS [TARGET], Actual AS [ACTUAL], Actual - M5 AS [GROWTH], CASE WHEN Target = 0 THEN 0 ELSE CAST(Actual * 100 / Target AS numeric(18,2)) END AS [%] FROM #Report ORDER BY Seq'
    EXEC sp_executesql @sql
END
