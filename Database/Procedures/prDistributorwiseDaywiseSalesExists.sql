-- Whether each dealer sold anything (Sales) on each day (@DayMonth '1') or in each month ('2') between two dates: one row
-- a dealer with 1 (sales) or 0 (none) for each day, named 'Mon yyyy_dd', or month, named 'Month_Mon yyyy', then the days
-- from its last invoice in the period to @ToDate (Lag Invoice Days) and from its last upload (LastEditDate) to today
-- (Lag Upload Days). The dealers are those allocated to the user or the users below it, narrowed by franchise (division),
-- region and dealer ids (comma-separated, quoted or not; empty = all); @FlagValidDealers 1 keeps the dealers validated
-- for a division, @NoBusiness 1 only the dealers with no sales in the period.
-- @SaleDistDiv (the user's dealer/division pairs, which the portal never fills) and @IsSelsalixCall are not used.
CREATE PROCEDURE prDistributorwiseDaywiseSalesExists
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @DayMonth varchar(1) = '1',
    @DivisionId varchar(max) = NULL,
    @FlagValidDealers bit = 1,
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
    DECLARE @From datetime = CAST(@FromDate AS datetime), @To datetime = CAST(@ToDate AS datetime)
    DECLARE @Len int = CASE WHEN @DayMonth = '2' THEN 6 ELSE 8 END

    SELECT DISTINCT d.DistributorId, p.ERPCode, p.Distributor, a.Region
    INTO #Dealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')
      AND (@FlagValidDealers = 0 OR EXISTS (SELECT 1 FROM DistributorDivisionVerification v
                                            WHERE v.DistributorId = d.DistributorId AND v.DivisionId = d.DivisionId AND v.IsValidated = 1))

    SELECT DISTINCT s.DistributorId, LEFT(CONVERT(varchar(8), s.VoucherDate, 112), @Len) AS Period
    INTO #Sold
    FROM Sales s INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @To)

    IF @NoBusiness = 1
        DELETE FROM #Dealers WHERE DistributorId IN (SELECT DistributorId FROM #Sold)

    DECLARE @Columns varchar(max) = '', @Day datetime = @From, @Name varchar(30)
    WHILE @Day <= @To
    BEGIN
        SET @Name = CASE WHEN @DayMonth = '2' THEN 'Month_' + SUBSTRING(CONVERT(varchar(11), @Day, 106), 4, 8)
                         ELSE SUBSTRING(CONVERT(varchar(11), @Day, 106), 4, 8) + '_' + LEFT(CONVERT(varchar(11), @Day, 106), 2) END
        SET @Columns = @Columns + ', MAX(CASE WHEN o.Period = ''' + LEFT(CONVERT(varchar(8), @Day, 112), @Len) + ''' THEN 1 ELSE 0 END) AS [' + @Name + ']'
        SET @Day = CASE WHEN @DayMonth = '2' THEN DATEADD(month, 1, DATEADD(day, 1 - DAY(@Day), @Day)) ELSE DATEADD(day, 1, @Day) END
    END

    DECLARE @Sql nvarchar(max) = 'SELECT x.ERPCode AS [Dealer Code], x.Distributor AS [Dealer Name], x.Region' + @Columns + ',
        (SELECT DATEDIFF(day, MAX(s.VoucherDate), @To) FROM Sales s WHERE s.DistributorId = x.DistributorId AND s.VoucherDate < DATEADD(day, 1, @To)) AS [Lag Invoice Days],
        (SELECT DATEDIFF(day, MAX(s.LastEditDate), GETDATE()) FROM Sales s WHERE s.DistributorId = x.DistributorId) AS [Lag Upload Days]
        FROM #Dealers x LEFT JOIN #Sold o ON o.DistributorId = x.DistributorId
        GROUP BY x.DistributorId, x.ERPCode, x.Distributor, x.Region
        ORDER BY x.ERPCode'
    EXEC sp_executesql @Sql, N'@To datetime', @To = @To

    DROP TABLE #Sold
    DROP TABLE #Dealers
END
