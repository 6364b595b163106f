-- 139's 9 LTR Shipment Summary: each distributor's shipments (Sales) of the 9 LTR items (PItem.ItemSize) in the month
-- of @Year/@Month up to day @Day: the quantity till date, the average a day, and the month's projection at that
-- average over its @DaysInMonth days.
CREATE PROCEDURE SP_9LtrShipment
    @Day int,
    @Month int,
    @Year int,
    @DaysInMonth int
AS
BEGIN
    SET NOCOUNT ON
    SELECT s.DistributorId, ISNULL(d.Distributor, s.DistributorId) AS Distributor,
           CAST(SUM(ISNULL(s.SaleQuantity, 0)) AS decimal(18,2)) AS [Till Date],
           CAST(SUM(ISNULL(s.SaleQuantity, 0)) / @Day AS decimal(18,2)) AS [Per Day],
           CAST(SUM(ISNULL(s.SaleQuantity, 0)) / @Day * @DaysInMonth AS decimal(18,2)) AS [Month Projection]
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE i.ItemSize = '9 LTR' AND YEAR(s.VoucherDate) = @Year AND MONTH(s.VoucherDate) = @Month AND DAY(s.VoucherDate) <= @Day
    GROUP BY s.DistributorId, ISNULL(d.Distributor, s.DistributorId)
    ORDER BY Distributor
END
