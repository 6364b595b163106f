-- The orders that salesmen booked (SelrarenOrderMaster/Details) and that no invoice answers yet, as
-- SelrarenPendingOrderStatusReport asks for them: each order with its party, distributor and executive, the units
-- ordered (cases of PItem.BPC plus units), the units dispatched so far, the units still pending and the days since the
-- order. An empty filter takes all; @AreaID takes the parties of the area or any area under it (AreaParentList).
CREATE PROCEDURE prGetSelrarenPendingOrderStatus
    @AreaID varchar(15), @DistributorID varchar(15), @ExecutiveID varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT om.Id AS [Order No], CONVERT(varchar(11), MIN(om.CurrentDateTime), 106) AS [Order Date],
           MAX(u.Name) AS Executive, MAX(c.Party) AS Party, MAX(ds.Distributor) AS Distributor,
           SUM(ISNULL(d.LargeUnit, 0) * ISNULL(i.BPC, 1) + ISNULL(d.SmallUnit, 0)) AS [Ordered Units],
           SUM(ISNULL(d.SmallDispatchQuanity, 0)) AS [Dispatched Units],
           SUM(ISNULL(d.LargeUnit, 0) * ISNULL(i.BPC, 1) + ISNULL(d.SmallUnit, 0) - ISNULL(d.SmallDispatchQuanity, 0)) AS [Pending Units],
           DATEDIFF(day, MIN(om.CurrentDateTime), GETDATE()) AS [Pending Days]
    FROM SelrarenOrderMaster om
    INNER JOIN SelrarenOrderDetails d ON d.OrderId = om.Id
    INNER JOIN PItem i ON i.ItemId = d.ItemId
    INNER JOIN PCustomer c ON CAST(c.CustomerId AS int) = om.EntityId
    INNER JOIN UserMaster u ON u.Id = om.UserId
    LEFT JOIN PDistributor ds ON ds.DistributorId = c.DefaultDistributorId
    WHERE ISNULL(om.InvoiceNumber, '') = ''
      AND (ISNULL(@ExecutiveID, '') = '' OR om.UserId = @ExecutiveID)
      AND (ISNULL(@DistributorID, '') = '' OR c.DefaultDistributorId = @DistributorID)
      AND (ISNULL(@AreaID, '') = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaID + '%'))
    GROUP BY om.Id
    ORDER BY om.Id
END
