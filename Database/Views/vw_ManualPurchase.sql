-- 280's ManualPurchaseGrid: the purchases entered by hand (ManualPurchaseEntry, 188's Manual Purchase Entry) with the
-- names of their distributor and supplier (UserMaster) and item (ItemMaster).
CREATE VIEW vw_ManualPurchase
AS
SELECT m.Id, d.Name AS DistributorName, m.VoucherNumber, m.VoucherDate, i.Name AS ItemName, s.Name AS SupplierName,
    m.PurchaseQuantity, m.DistributorId, m.SupplierId, m.ItemId
FROM ManualPurchaseEntry m
LEFT JOIN UserMaster d ON d.Id = m.DistributorId
LEFT JOIN UserMaster s ON s.Id = m.SupplierId
LEFT JOIN ItemMaster i ON i.Id = m.ItemId
