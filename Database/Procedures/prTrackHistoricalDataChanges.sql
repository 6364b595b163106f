-- Historical data difference (182's HistoricalDataDifference): the months that HistoricalDataPosting posted to the
-- history tables (up to each distributor's last cut-off, HistoricalCutOffDate) whose sales or purchases now differ
-- from the distributor's transactions (Sales, Purchases), one row a distributor, month and kind, with the posted and
-- the present quantity and their difference. An empty @BranchId or @DistributorId leaves its filter open.
CREATE PROCEDURE prTrackHistoricalDataChanges
    @UserId varchar(15),
    @BranchId varchar(15) = '',
    @DistributorId varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT DistributorId, MAX(CutOffDate) AS CutOffDate INTO #CutOff FROM HistoricalCutOffDate GROUP BY DistributorId

    SELECT t.DistributorId, t.Kind, YEAR(t.VoucherDate) AS Yr, MONTH(t.VoucherDate) AS Mn, MIN(t.VoucherDate) AS FirstDate,
           SUM(t.Posted) AS Posted, SUM(t.Present) AS Present
    INTO #Months
    FROM (SELECT DistributorId, 'Sales' AS Kind, VoucherDate, SaleQuantity AS Posted, 0 AS Present FROM HistoricalSales
          UNION ALL SELECT DistributorId, 'Sales', VoucherDate, 0, SaleQuantity FROM Sales
          UNION ALL SELECT DistributorId, 'Purchases', VoucherDate, PurchaseQuantity, 0 FROM HistoricalPurchases
          UNION ALL SELECT DistributorId, 'Purchases', VoucherDate, 0, PurchaseQuantity FROM Purchases) t
    INNER JOIN #CutOff c ON c.DistributorId = t.DistributorId
    WHERE t.VoucherDate < DATEADD(day, 1, c.CutOffDate)
    GROUP BY t.DistributorId, t.Kind, YEAR(t.VoucherDate), MONTH(t.VoucherDate)

    SELECT p.Branch, p.Distributor, p.ERPCode AS [ERP Code], RIGHT(CONVERT(varchar(11), m.FirstDate, 106), 8) AS [Month],
           m.Kind AS [Transaction], m.Posted AS [Posted Quantity], m.Present AS [Present Quantity], m.Present - m.Posted AS Difference
    FROM #Months m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    WHERE m.Posted <> m.Present
      AND (ISNULL(@BranchId, '') = '' OR p.BranchId = @BranchId)
      AND (ISNULL(@DistributorId, '') = '' OR p.DistributorId = @DistributorId)
    ORDER BY p.Branch, p.Distributor, m.Yr, m.Mn, m.Kind

    DROP TABLE #Months
    DROP TABLE #CutOff
END
