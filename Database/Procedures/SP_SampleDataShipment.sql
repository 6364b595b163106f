-- Sample data shipment (249's SampleDataShip): the purchases (shipments received) of one brand (@Brand: its alias)
-- from @FromDate to @TillDate ('yyyy/MM/dd'), one row a distributor: the quantity and value received.
CREATE PROCEDURE SP_SampleDataShipment
    @Brand varchar(200),
    @TillDate varchar(20),
    @FromDate varchar(20)
AS
BEGIN
    SELECT d.Distributor, SUM(p.PurchaseQuantity) AS Quantity, SUM(p.PurchaseQuantity * p.PriceToStockiest) AS Value
    FROM Purchases p
    INNER JOIN PDistributor d ON d.DistributorId = p.DistributorId
    INNER JOIN PItem i ON i.ItemId = p.ItemId
    WHERE i.BrandAlias = @Brand AND p.VoucherDate >= CONVERT(datetime, @FromDate)
      AND p.VoucherDate < DATEADD(day, 1, CONVERT(datetime, @TillDate))
    GROUP BY d.Distributor
    ORDER BY d.Distributor
END
