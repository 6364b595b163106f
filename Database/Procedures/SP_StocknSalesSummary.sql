-- Sales and stock summary of a month (SalesnStockSummary): one row a distributor, with its stock before @FromDate
-- (purchases less sales, free quantities included), its purchases and sales from @FromDate to @ToDate (the month's
-- last day, given first), and its stock at the end of it. Distributors with neither stock nor movement are left out.
CREATE PROCEDURE SP_StocknSalesSummary
    @ToDate nvarchar(30),
    @FromDate nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT p.Distributor AS DISTRIBUTOR,
           CAST(SUM(CASE WHEN m.VoucherDate < @From THEN m.Purchased - m.Sold ELSE 0 END) AS numeric(18, 2)) AS [OPENING STOCK],
           CAST(SUM(CASE WHEN m.VoucherDate >= @From THEN m.Purchased ELSE 0 END) AS numeric(18, 2)) AS PURCHASES,
           CAST(SUM(CASE WHEN m.VoucherDate >= @From THEN m.Sold ELSE 0 END) AS numeric(18, 2)) AS SALES,
           CAST(SUM(m.Purchased - m.Sold) AS numeric(18, 2)) AS [CLOSING STOCK]
    FROM (SELECT DistributorId, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
          UNION ALL
          SELECT DistributorId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    WHERE m.VoucherDate < @To
    GROUP BY p.DistributorId, p.Distributor
    HAVING SUM(CASE WHEN m.VoucherDate < @From THEN m.Purchased - m.Sold ELSE 0 END) <> 0
        OR SUM(CASE WHEN m.VoucherDate >= @From THEN m.Purchased + m.Sold ELSE 0 END) <> 0
    ORDER BY p.Distributor
END
