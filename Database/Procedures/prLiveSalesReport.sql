-- Distributor-wise sales from @FromDate to @ToDate (both days, 'd-MMM-yyyy'), read live from Sales (04_LiveSalesReport.aspx):
-- one row a distributor whose area lies under @AreaId (AreaParentList; the user's area, '' for all), with its bills,
-- outlets, sale and free quantities and value (quantity at PriceToStockiest).
CREATE PROCEDURE prLiveSalesReport
    @AreaId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT d.Distributor AS [Distributor], COUNT(DISTINCT s.VoucherNumber) AS [Bills],
           COUNT(DISTINCT s.CustomerId) AS [Outlets],
           SUM(ISNULL(s.SaleQuantity, 0)) AS [Sale Quantity], SUM(ISNULL(s.FreeQuantity, 0)) AS [Free Quantity],
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS [Sale Value]
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + ISNULL(@AreaId, '') + '%')
      AND s.VoucherDate >= @From AND s.VoucherDate < @To
    GROUP BY d.Distributor, s.DistributorId
    ORDER BY d.Distributor
END
