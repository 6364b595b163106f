-- 302's Weekly Report (WeeklyReport.aspx.cs, class WeeklyReport): an officer's week, item by item, from @FromDate to
-- @ToDate, of the sales of the distributors under @UserId's areas (the distributor @DistributorId, those of the salesman
-- @SalesManId in DistributorDivisionSalesman, those under the area @AreaId; '' for all): the salesman's target for the
-- month (SalesmanTarget), the quantity sold to dealers and to institutions (customers whose class names an
-- institution), their total and its value, the part of the target achieved (%), and a last row GRANDTOTAL. The
-- export reads the product from the second column, as its TOTAL/GRANDTOTAL marker.
CREATE PROCEDURE SP_WeeklyReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @DistributorId varchar(15),
    @SalesManId varchar(15),
    @AreaId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @DistributorId = ISNULL(@DistributorId, '')
    SET @SalesManId = ISNULL(@SalesManId, '')
    SET @AreaId = ISNULL(@AreaId, '')

    SELECT s.ItemId, s.SaleQuantity,
        CASE WHEN ISNULL(c.CustomerClass, '') LIKE '%INSTITUT%' THEN 1 ELSE 0 END AS Institution,
        ISNULL(s.Value, ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS SaleValue
    INTO #Week
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND (@DistributorId = '' OR s.DistributorId = @DistributorId)
      AND (@SalesManId = '' OR s.DistributorId IN (SELECT DistributorId FROM DistributorDivisionSalesman WHERE UserId = @SalesManId))
      AND (@AreaId = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))

    SELECT w.ItemId, ISNULL(i.Name, w.ItemId) AS Product,
        ISNULL((SELECT SUM(t.Quantity) FROM SalesmanTarget t WHERE t.UserId = @SalesManId AND t.ItemId = w.ItemId AND t.Month = MONTH(@From)
            AND t.Year LIKE '%' + CAST(YEAR(@From) AS varchar(4)) + '%'), 0) AS Target,
        SUM(CASE WHEN w.Institution = 0 THEN w.SaleQuantity ELSE 0 END) AS Dealers,
        SUM(CASE WHEN w.Institution = 1 THEN w.SaleQuantity ELSE 0 END) AS Institutions,
        SUM(w.SaleQuantity) AS Kgs,
        SUM(w.SaleValue) AS SaleValue
    INTO #Items
    FROM #Week w
    LEFT JOIN ItemMaster i ON i.Id = w.ItemId
    GROUP BY w.ItemId, i.Name

    SELECT SRNO, PRODUCT, TARGET, DEALERS, INSTITUTIONS, KGS, VALUE, ACHIEVED, REMARKS FROM (
        SELECT 0 AS Seq, CAST(ROW_NUMBER() OVER (ORDER BY Product) AS varchar(10)) AS SRNO, Product AS PRODUCT, Target AS TARGET,
            Dealers AS DEALERS, Institutions AS INSTITUTIONS, Kgs AS KGS, SaleValue AS VALUE,
            CAST(CASE WHEN Target = 0 THEN 0 ELSE Kgs * 100.0 / Target END AS decimal(18, 2)) AS ACHIEVED, '' AS REMARKS
        FROM #Items
        UNION ALL
        SELECT 1, '', 'GRANDTOTAL', ISNULL(SUM(Target), 0), ISNULL(SUM(Dealers), 0), ISNULL(SUM(Institutions), 0), ISNULL(SUM(Kgs), 0),
            ISNULL(SUM(SaleValue), 0),
            CAST(CASE WHEN ISNULL(SUM(Target), 0) = 0 THEN 0 ELSE SUM(Kgs) * 100.0 / SUM(Target) END AS decimal(18, 2)), ''
        FROM #Items
    ) r
    ORDER BY Seq, PRODUCT
END
