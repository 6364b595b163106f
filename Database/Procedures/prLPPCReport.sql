-- 170's LPPC Report: lines per productive call of each distributor in the user's areas (UserAreaMapping, AreaParentList;
-- @AreaId narrows them to one area's tree) from @FromDate to @ToDate. A productive call is a bill (Sales.VoucherNumber;
-- a sale without one is no bill) to an outlet; its lines are the distinct items on it. Columns: the distributor's area,
-- code and name, the outlets billed, the calls, the lines and their LPPC (lines / calls) over the period, then the LPPC
-- of each week of it, named 'dd-MMM-yyyy_to_dd-MMM-yyyy' (the page draws them as "from TO to"). Filters:
-- @ItemClassification (the page's " pitem.itemtypeid in("…") " clause; '': all), @DivisionId (PItem), @Active
-- (PDistributor.IsActive 1 or 0; else all), @SelectedUserId (the outlets that salesman serves, CustomerDivisionSalesman),
-- @CustomerClass (quoted PCustomer class ids, comma separated; '': all). @ReportingUOM is the unit the quantities are
-- shown in; the report counts bills and lines, so it does not change them.
CREATE PROCEDURE prLPPCReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @ItemClassification varchar(max) = '',
    @AreaId varchar(15) = '',
    @DivisionId varchar(15) = '',
    @Active varchar(5) = '',
    @SelectedUserId varchar(15) = '',
    @CustomerClass varchar(max) = '',
    @ReportingUOM varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @Types varchar(max), @Classes varchar(max)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = CONVERT(datetime, @ToDate)
    SET @Types = ISNULL(@ItemClassification, '')
    IF CHARINDEX('(', @Types) > 0
        SET @Types = SUBSTRING(@Types, CHARINDEX('(', @Types) + 1, CHARINDEX(')', @Types) - CHARINDEX('(', @Types) - 1)
    SET @Types = REPLACE(REPLACE(REPLACE(@Types, '"', ''), '''', ''), ' ', '')
    SET @Classes = REPLACE(REPLACE(REPLACE(ISNULL(@CustomerClass, ''), '"', ''), '''', ''), ' ', '')

    SELECT d.DistributorId, s.VoucherNumber, s.CustomerId, s.ItemId, s.VoucherDate,
           DATEDIFF(day, @From, s.VoucherDate) / 7 AS Week
    INTO #LppcSales
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @To) AND ISNULL(s.VoucherNumber, '') <> ''
      AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m
                       WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND (ISNULL(@AreaId, '') = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))
      AND (@Types = '' OR ',' + @Types + ',' LIKE '%,' + i.ItemTypeId + ',%')
      AND (ISNULL(@DivisionId, '') = '' OR i.DivisionId = @DivisionId)
      AND (ISNULL(@Active, '') NOT IN ('0', '1') OR d.IsActive = CONVERT(int, @Active))
      AND (ISNULL(@SelectedUserId, '') = '' OR s.CustomerId IN (SELECT CustomerId FROM CustomerDivisionSalesman WHERE UserId = @SelectedUserId))
      AND (@Classes = '' OR ',' + @Classes + ',' LIKE '%,' + c.CustomerClassId + ',%')

    SELECT DISTINCT DistributorId, Week, VoucherNumber, ItemId INTO #LppcLines FROM #LppcSales

    DECLARE @Sql nvarchar(max), @Week int, @Start datetime, @End datetime
    SET @Sql = 'SELECT ISNULL(d.Area, '''') AS AREA, ISNULL(d.ERPCode, '''') AS CODE, d.Distributor AS DISTRIBUTOR,'
        + ' (SELECT COUNT(DISTINCT s.CustomerId) FROM #LppcSales s WHERE s.DistributorId = d.DistributorId) AS [OUTLETS BILLED],'
        + ' COUNT(DISTINCT l.VoucherNumber) AS CALLS, COUNT(*) AS LINES,'
        + ' CAST(ROUND(COUNT(*) * 1.0 / COUNT(DISTINCT l.VoucherNumber), 2) AS numeric(18, 2)) AS LPPC'
    SET @Week = 0
    SET @Start = @From
    WHILE @Start <= @To
    BEGIN
        SET @End = DATEADD(day, 6, @Start)
        IF @End > @To SET @End = @To
        SET @Sql = @Sql + ', CAST(ROUND(ISNULL(SUM(CASE WHEN l.Week = ' + CONVERT(varchar(5), @Week) + ' THEN 1.0 END)'
            + ' / NULLIF(COUNT(DISTINCT CASE WHEN l.Week = ' + CONVERT(varchar(5), @Week) + ' THEN l.VoucherNumber END), 0), 0), 2) AS numeric(18, 2)) AS ['
            + REPLACE(CONVERT(varchar(11), @Start, 106), ' ', '-') + '_to_' + REPLACE(CONVERT(varchar(11), @End, 106), ' ', '-') + ']'
        SET @Week = @Week + 1
        SET @Start = DATEADD(day, 7, @Start)
    END
    SET @Sql = @Sql + ' FROM #LppcLines l INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId'
        + ' GROUP BY d.DistributorId, d.Area, d.ERPCode, d.Distributor ORDER BY d.Distributor'
    EXEC (@Sql)
END
