-- Salesman-wise sales from @FromDate to @ToDate (both days, 'd-MMM-yyyy'), read live from Sales (316's
-- LiveSalesSalesmanwiseReport): the sales of the user's distributors (fnGetDistributorsOfUser), a row a salesman
-- (CustomerDivisionSalesman: the customer's salesman; the first by id where a customer has several), with his bills,
-- outlets, sale and free quantities and value (quantity at PriceToStockiest).
CREATE PROCEDURE prLiveSalesSalesmanwiseReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT CustomerId, MIN(UserId) AS SalesmanId
    INTO #Salesman
    FROM CustomerDivisionSalesman
    WHERE UserId IS NOT NULL
    GROUP BY CustomerId

    SELECT ISNULL(u.Name, 'No Salesman') AS [Salesman], COUNT(DISTINCT s.DistributorId + s.VoucherNumber) AS [Bills],
           COUNT(DISTINCT s.CustomerId) AS [Outlets],
           SUM(ISNULL(s.SaleQuantity, 0)) AS [Sale Quantity], SUM(ISNULL(s.FreeQuantity, 0)) AS [Free Quantity],
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS [Sale Value]
    FROM Sales s
    LEFT JOIN #Salesman m ON m.CustomerId = s.CustomerId
    LEFT JOIN UserMaster u ON u.Id = m.SalesmanId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@UserId))
      AND s.VoucherDate >= @From AND s.VoucherDate < @To
    GROUP BY m.SalesmanId, u.Name
    ORDER BY [Salesman]

    DROP TABLE #Salesman
END
