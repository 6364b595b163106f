-- Outlet-wise sales from @FromDate to @ToDate (both days, 'd-MMM-yyyy'), read live from Sales: one row an outlet
-- of each distributor of the user (fnGetDistributorsOfUser), with its bills, sale and free quantities and value
-- (quantity at PriceToStockiest).
CREATE PROCEDURE prLiveOutletwiseSalesReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT d.Distributor AS [Distributor], ISNULL(c.Party, s.CustomerCode) AS [Outlet],
           COUNT(DISTINCT s.VoucherNumber) AS [Bills],
           SUM(ISNULL(s.SaleQuantity, 0)) AS [Sale Quantity], SUM(ISNULL(s.FreeQuantity, 0)) AS [Free Quantity],
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS [Sale Value]
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@UserId))
      AND s.VoucherDate >= @From AND s.VoucherDate < @To
    GROUP BY d.Distributor, s.DistributorId, s.CustomerId, c.Party, s.CustomerCode
    ORDER BY d.Distributor, [Outlet]
END
