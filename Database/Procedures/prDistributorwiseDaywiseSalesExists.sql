-- The dealerwise data status (the heat maps): for each dealer allocated to the user or the users below it, in the
-- franchises (divisions) @DivisionId, regions @RegionId and dealers @DistributorId (comma-separated, quoted or
-- not; empty: all), the invoices of its sales on each day (@DayMonth 1: columns 01, 02 …) or in each month
-- (@DayMonth 2: columns Mar-2024 …) from @FromDate to @ToDate. @FlagValidDealers 1 keeps the dealers validated
-- for the franchise; @NoBusiness 1 also lists the dealers with no sales in the period (else they are left out).
-- @SaleDistDiv (the session's dealer-division pairs, which the portal never fills) and @IsSelsalixCall are not read.
CREATE PROCEDURE prDistributorwiseDaywiseSalesExists
    @UserId varchar(15),
    @FromDate datetime,
    @ToDate datetime,
    @DayMonth varchar(2) = '1',
    @DivisionId varchar(max) = NULL,
    @FlagValidDealers bit = 0,
    @DistributorId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @SaleDistDiv varchar(max) = NULL,
    @IsSelsalixCall bit = 0,
    @NoBusiness bit = 0
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')

    SELECT DISTINCT d.DistributorId
    INTO #HeatDealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@FlagValidDealers = 0 OR EXISTS (SELECT 1 FROM DistributorDivisionVerification v
                                            WHERE v.DistributorId = d.DistributorId AND v.DivisionId = d.DivisionId AND v.IsValidated = 1))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')

    -- The periods: days, or months from the month of @FromDate.
    CREATE TABLE #HeatPeriods (No int, Label varchar(20), FromDate datetime, ToDate datetime)
    DECLARE @d datetime, @next datetime, @no int
    SET @no = 1
    SET @d = CASE WHEN @DayMonth = '2' THEN DATEADD(day, 1 - DAY(@FromDate), @FromDate) ELSE @FromDate END
    WHILE @d <= @ToDate
    BEGIN
        SET @next = CASE WHEN @DayMonth = '2' THEN DATEADD(month, 1, @d) ELSE DATEADD(day, 1, @d) END
        INSERT INTO #HeatPeriods (No, Label, FromDate, ToDate)
        VALUES (@no, CASE WHEN @DayMonth = '2' THEN LEFT(DATENAME(month, @d), 3) + '-' + DATENAME(year, @d) ELSE RIGHT('0' + CAST(DAY(@d) AS varchar(2)), 2) END, @d, @next)
        SET @no = @no + 1
        SET @d = @next
    END

    IF @NoBusiness = 0
        DELETE FROM #HeatDealers WHERE NOT EXISTS (SELECT 1 FROM Sales s WHERE s.DistributorId = #HeatDealers.DistributorId
                                                     AND s.VoucherDate >= @FromDate AND s.VoucherDate < DATEADD(day, 1, @ToDate))

    DECLARE @sql varchar(max), @i int, @label varchar(20)
    SET @sql = 'SELECT p.Distributor AS Dealer, p.ERPCode AS [ERP Code], a.Region'
    SET @i = 1
    WHILE @i < @no
    BEGIN
        SELECT @label = Label FROM #HeatPeriods WHERE No = @i
        SET @sql = @sql + ', (SELECT COUNT(DISTINCT s.VoucherNumber) FROM Sales s, #HeatPeriods q WHERE q.No = ' + CAST(@i AS varchar(5))
            + ' AND s.DistributorId = x.DistributorId AND s.VoucherDate >= q.FromDate AND s.VoucherDate < q.ToDate) AS [' + @label + ']'
        SET @i = @i + 1
    END
    SET @sql = @sql + ' FROM #HeatDealers x INNER JOIN PDistributor p ON p.DistributorId = x.DistributorId'
        + ' LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId ORDER BY p.Distributor'
    EXEC (@sql)

    DROP TABLE #HeatPeriods
    DROP TABLE #HeatDealers
END
