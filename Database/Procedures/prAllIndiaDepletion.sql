-- 170's All India Depletion Report: what the distributors of the user's area (@UserAreaId, empty: every area) sold to
-- their outlets in the month (@FromDate to @ToDate), one row a state, distributor and brand: the quantity sold and its
-- value at the price to the stockist.
CREATE PROCEDURE prAllIndiaDepletion
    @LoginId varchar(15),
    @UserAreaId varchar(15) = '',
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    SET @UserAreaId = ISNULL(@UserAreaId, '')
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT ISNULL(d.State, '') AS State, d.Distributor, i.Brand,
           SUM(ISNULL(s.SaleQuantity, 0)) AS Quantity,
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS decimal(18,2)) AS Value
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (@UserAreaId = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @UserAreaId + '%'))
    GROUP BY d.State, d.Distributor, i.Brand
    ORDER BY d.State, d.Distributor, i.Brand
END
