-- AltaTec's posting (PostData): the imported company purchase lines (UnlinkedCompanyPurchases) whose item code is linked
-- (CompanyItemLink) go to CompanyPurchases, for the distributor of their ERP code and the supplier that its code is linked
-- to (SupplierLink), the quantity counted in the linked item's bottles per case (PItemMaster.BPC, 0 taken as 1), as 220's
-- Company Item Link copies them when it links a code; they leave UnlinkedCompanyPurchases.
CREATE PROCEDURE prPostLinkedCompanyPurchases
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO CompanyPurchases (DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
                                  BillDate, SupplierCode, ItemCode, PriceToStockiest, ExpiryDate, InsertedDate, Status, TextPurchaseQuantity,
                                  TextFreeQuantity, HashKey)
    SELECT c.DistributorId, a.VoucherNumber, a.VoucherDate, d.TargetId, b.TargetId,
           a.PurchaseQuantity / CASE WHEN a.BottlePerCase = 0 THEN 1 ELSE a.BottlePerCase END
               * ISNULL((SELECT MAX(CASE WHEN i.BPC = 0 THEN 1 ELSE i.BPC END) FROM PItemMaster i WHERE i.ItemId = b.TargetId), 1),
           a.FreeQuantity, a.BillNumber, a.BillDate, a.SupplierCode, a.ItemCode, a.PriceToStockiest, a.ExpiryDate, a.LastEditDate, 0,
           a.TextPurchaseQuantity, a.TextFreeQuantity, a.HashKey
    FROM UnlinkedCompanyPurchases a, CompanyItemLink b, PDistributor c, SupplierLink d
    WHERE a.ItemCode = b.Code AND ISNULL(b.TargetId, '') <> '' AND a.ERPCode = c.ERPCode AND d.Code = a.SupplierCode
      AND d.DistributorId = c.DistributorId
    DELETE FROM UnlinkedCompanyPurchases WHERE EXISTS (SELECT 1 FROM CompanyItemLink b, PDistributor c, SupplierLink d
        WHERE UnlinkedCompanyPurchases.ItemCode = b.Code AND ISNULL(b.TargetId, '') <> '' AND UnlinkedCompanyPurchases.ERPCode = c.ERPCode
          AND d.Code = UnlinkedCompanyPurchases.SupplierCode AND d.DistributorId = c.DistributorId)
END
