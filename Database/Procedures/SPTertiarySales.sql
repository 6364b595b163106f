-- Tertiary sales report (TertiarySalesReport): the sales of a month (@Month 1-12) and year, one row a distributor,
-- customer and item, with the quantity and value sold.
CREATE PROCEDURE SPTertiarySales
    @Month varchar(2),
    @Year varchar(4)
AS
BEGIN
    SELECT d.Distributor, s.CustomerCode, s.ItemCode, SUM(s.SaleQuantity) AS Quantity,
           SUM(s.SaleQuantity * s.PriceToStockiest) AS Value
    FROM Sales s INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE MONTH(s.VoucherDate) = @Month AND YEAR(s.VoucherDate) = @Year
    GROUP BY d.Distributor, s.CustomerCode, s.ItemCode
    ORDER BY d.Distributor, s.CustomerCode, s.ItemCode
END
