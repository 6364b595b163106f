-- Shipment daily dispatch by area (100's tempDailyDispatch): the company's dispatches to its distributors
-- (COMPANYPURCHASES) from @FromDate (the 1st of the month) till @TillDate, by the distributor's area: the
-- quantity and value dispatched on @TillDate, and in the month till then. The page leaves out the first column
-- (the area's id) of its text file and right-aligns the columns from the third on.
CREATE PROCEDURE SP_SDDAreaWise
    @TillDate datetime,
    @FromDate datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT ISNULL(d.AreaId, '') AS AreaId, ISNULL(d.Area, '') AS Area,
        SUM(CASE WHEN c.VoucherDate >= @TillDate THEN ISNULL(c.PurchaseQuantity, 0) ELSE 0 END) AS [Day Quantity],
        CONVERT(decimal(18,2), SUM(CASE WHEN c.VoucherDate >= @TillDate THEN ISNULL(c.PurchaseQuantity, 0) * ISNULL(c.PriceToStockiest, 0) ELSE 0 END)) AS [Day Value],
        SUM(ISNULL(c.PurchaseQuantity, 0)) AS [Month Quantity],
        CONVERT(decimal(18,2), SUM(ISNULL(c.PurchaseQuantity, 0) * ISNULL(c.PriceToStockiest, 0))) AS [Month Value]
    FROM CompanyPurchases c
    LEFT JOIN PDistributor d ON d.DistributorId = c.DistributorId
    WHERE c.VoucherDate >= @FromDate AND c.VoucherDate < DATEADD(day, 1, @TillDate)
    GROUP BY ISNULL(d.AreaId, ''), ISNULL(d.Area, '')
    ORDER BY Area
END
