-- The imported purchases (UnlinkedPurchases) with the company's supplier and item that their codes are linked to
-- (SupplierLink, ItemLink; NULL while a code has no link): AltaTec's posting links the codes still without a supplier.
CREATE VIEW vw_LinkedPurchases AS
SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.SupplierCode, u.ItemCode, u.PurchaseQuantity, u.FreeQuantity,
       u.BillNumber, u.BillDate, u.PriceToStockiest,
       (SELECT MAX(s.TargetId) FROM SupplierLink s WHERE s.DistributorId = u.DistributorId AND s.Code = u.SupplierCode) AS SupplierId,
       (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode) AS ItemId
FROM UnlinkedPurchases u
