-- The sales keyed in by hand (ManualSalesEntry) with the names of their distributor, customer and item, as 280's
-- Manual Sales Master lists them by voucher date; an entry that 116's OnlineEntry marked deleted is not shown.
CREATE VIEW vw_ManualSales AS
SELECT m.Id, d.Distributor AS DistributorName, m.VoucherNumber, m.VoucherDate, c.Party AS CustomerName,
       i.Item AS ItemName, m.SaleQuantity
FROM ManualSalesEntry m
LEFT JOIN PDistributor d ON d.DistributorId = m.DistributorId
LEFT JOIN PCustomer c ON c.CustomerId = m.CustomerId
LEFT JOIN PItem i ON i.ItemId = m.ItemId
WHERE ISNULL(m.IsDelete, 0) = 0
