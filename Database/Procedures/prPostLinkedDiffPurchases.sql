-- AltaTec's differential posting (PostData), as prPostLinkedDiffSales for purchases: the lines gone from changed files
-- (UNLINKEDPURCHASES_DEL) leave Purchases or UnlinkedPurchases, then the imported purchases whose supplier and item codes
-- are linked (vw_LinkedPurchases) go to Purchases and leave UnlinkedPurchases.
CREATE PROCEDURE prPostLinkedDiffPurchases
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Purchases WHERE EXISTS (SELECT 1 FROM UNLINKEDPURCHASES_DEL d WHERE d.DistributorId = Purchases.DistributorId
        AND d.VoucherNumber = Purchases.VoucherNumber AND d.VoucherDate = Purchases.VoucherDate AND d.SupplierCode = Purchases.SupplierCode
        AND d.ItemCode = Purchases.ItemCode AND d.PurchaseQuantity = Purchases.PurchaseQuantity)
    DELETE FROM UnlinkedPurchases WHERE EXISTS (SELECT 1 FROM UNLINKEDPURCHASES_DEL d WHERE d.DistributorId = UnlinkedPurchases.DistributorId
        AND d.VoucherNumber = UnlinkedPurchases.VoucherNumber AND d.VoucherDate = UnlinkedPurchases.VoucherDate AND d.SupplierCode = UnlinkedPurchases.SupplierCode
        AND d.ItemCode = UnlinkedPurchases.ItemCode AND d.PurchaseQuantity = UnlinkedPurchases.PurchaseQuantity)
    DELETE FROM UNLINKEDPURCHASES_DEL
    SELECT DistributorId, VoucherNumber, VoucherDate, SupplierCode, ItemCode, PurchaseQuantity, FreeQuantity, BillNumber, BillDate,
           PriceToStockiest, SupplierId, ItemId
    INTO #Linked
    FROM vw_LinkedPurchases WHERE ISNULL(SupplierId, '') <> '' AND ISNULL(ItemId, '') <> ''
    INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
                           BillDate, SupplierCode, ItemCode, PriceToStockiest, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
           BillDate, SupplierCode, ItemCode, PriceToStockiest, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedPurchases WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = UnlinkedPurchases.DistributorId
        AND k.VoucherNumber = UnlinkedPurchases.VoucherNumber AND k.VoucherDate = UnlinkedPurchases.VoucherDate AND k.ItemCode = UnlinkedPurchases.ItemCode)
    DROP TABLE #Linked
END
