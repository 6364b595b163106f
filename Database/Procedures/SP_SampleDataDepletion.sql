-- Sample data depletion (SampleDataDepletion): the sales of one brand (@Brand: its alias) from @FromDate to
-- @TillDate ('yyyy/MM/dd'), one row a distributor: the quantity and value sold.
CREATE PROCEDURE SP_SampleDataDepletion
    @Brand varchar(200),
    @TillDate varchar(20),
    @FromDate varchar(20)
AS
BEGIN
    SELECT d.Distributor, SUM(s.SaleQuantity) AS Quantity, SUM(s.SaleQuantity * s.PriceToStockiest) AS Value
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE i.BrandAlias = @Brand AND s.VoucherDate >= CONVERT(datetime, @FromDate)
      AND s.VoucherDate < DATEADD(day, 1, CONVERT(datetime, @TillDate))
    GROUP BY d.Distributor
    ORDER BY d.Distributor
END
