-- Month on month comparison of the dealers' ABC classes: the dealers validated (DistributorDivisionVerification) for
-- the division @DivisionId (empty: any) in the areas of @UserId (UserAreaMapping, AreaParentList), or the dealer
-- @DistributorId alone, each with its sales quantity (Sales, the items of the division and of the classification
-- @ItemClassificationId; empty: all) in the month before @FromDate's and in @FromDate's month up to that day, and its
-- class in each: ranked by quantity among those dealers, A while the dealers above it hold less than 70% of the
-- month's quantity, B less than 90%, C the rest and those without sales. Status: Same, +Change (a better class than
-- the month before) or -Change. The export groups the columns under the text after the first "_".
CREATE PROCEDURE prJALTELIOMonthCompareABC
    @UserId varchar(15),
    @ItemClassificationId varchar(15) = '',
    @DistributorId varchar(15) = '',
    @DivisionId varchar(15) = '',
    @FromDate datetime
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @This datetime, @Last datetime, @End datetime, @Sql varchar(4000)
    SET @This = DATEADD(day, 1 - DAY(@FromDate), CONVERT(date, @FromDate))
    SET @Last = DATEADD(month, -1, @This)
    SET @End = DATEADD(day, 1, CONVERT(date, @FromDate))

    SELECT DISTINCT d.DistributorId, d.Distributor
    INTO #AbcDealers
    FROM PDistributor d
    INNER JOIN DistributorDivisionVerification v ON v.DistributorId = d.DistributorId AND v.IsValidated = 1
    WHERE (ISNULL(@DivisionId, '') = '' OR v.DivisionId = @DivisionId)
      AND d.AreaId IN (SELECT p.AreaId FROM AreaParentList p, UserAreaMapping u
                       WHERE u.UserId = @UserId AND p.AreaParentId LIKE '%' + u.UserAreaId + '%')

    SELECT x.DistributorId, m.M,
           ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
                   WHERE s.DistributorId = x.DistributorId AND s.VoucherDate >= m.FromDate AND s.VoucherDate < m.ToDate
                     AND (ISNULL(@DivisionId, '') = '' OR i.DivisionId = @DivisionId)
                     AND (ISNULL(@ItemClassificationId, '') = '' OR i.ClassificationId = @ItemClassificationId)), 0) AS Qty
    INTO #AbcMonths
    FROM #AbcDealers x
    CROSS JOIN (SELECT 1 AS M, @Last AS FromDate, @This AS ToDate UNION ALL SELECT 2, @This, @End) m

    SELECT a.DistributorId, a.M, a.Qty,
           CASE WHEN a.Qty <= 0 THEN 'C'
                WHEN ISNULL((SELECT SUM(b.Qty) FROM #AbcMonths b WHERE b.M = a.M AND (b.Qty > a.Qty OR (b.Qty = a.Qty AND b.DistributorId < a.DistributorId))), 0)
                     < 0.7 * (SELECT SUM(b.Qty) FROM #AbcMonths b WHERE b.M = a.M) THEN 'A'
                WHEN ISNULL((SELECT SUM(b.Qty) FROM #AbcMonths b WHERE b.M = a.M AND (b.Qty > a.Qty OR (b.Qty = a.Qty AND b.DistributorId < a.DistributorId))), 0)
                     < 0.9 * (SELECT SUM(b.Qty) FROM #AbcMonths b WHERE b.M = a.M) THEN 'B'
                ELSE 'C' END AS Class
    INTO #AbcClasses
    FROM #AbcMonths a

    SELECT x.Distributor, l.Qty AS LastQty, l.Class AS LastClass, t.Qty AS ThisQty, t.Class AS ThisClass,
           CASE WHEN t.Class = l.Class THEN 'Same' WHEN t.Class < l.Class THEN '+Change' ELSE '-Change' END AS Status
    INTO #AbcReport
    FROM #AbcDealers x
    INNER JOIN #AbcClasses l ON l.DistributorId = x.DistributorId AND l.M = 1
    INNER JOIN #AbcClasses t ON t.DistributorId = x.DistributorId AND t.M = 2
    WHERE ISNULL(@DistributorId, '') = '' OR x.DistributorId = @DistributorId

    SET @Sql = 'SELECT Distributor AS Dealer, LastQty AS [Quantity_' + LEFT(DATENAME(month, @Last), 3) + ' ' + DATENAME(year, @Last)
             + '], LastClass AS [Class_' + LEFT(DATENAME(month, @Last), 3) + ' ' + DATENAME(year, @Last)
             + '], ThisQty AS [Quantity_' + LEFT(DATENAME(month, @This), 3) + ' ' + DATENAME(year, @This)
             + '], ThisClass AS [Class_' + LEFT(DATENAME(month, @This), 3) + ' ' + DATENAME(year, @This)
             + '], Status AS [ZZStatus_Status] FROM #AbcReport ORDER BY ThisQty DESC, Distributor'
    EXEC (@Sql)

    DROP TABLE #AbcReport
    DROP TABLE #AbcClasses
    DROP TABLE #AbcMonths
    DROP TABLE #AbcDealers
END
