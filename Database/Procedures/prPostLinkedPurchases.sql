-- AltaTec's posting (PostDataDeleteInsert): the imported purchases whose supplier and item codes are linked
-- (vw_LinkedPurchases) go to Purchases; with @DeleteInsert 'true' they replace the distributor's posted purchases of
-- the same days. The posted lines leave UnlinkedPurchases.
CREATE PROCEDURE prPostLinkedPurchases
    @DeleteInsert varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT * INTO #Linked FROM vw_LinkedPurchases
    WHERE EXISTS (SELECT 1 FROM SupplierLink s WHERE s.DistributorId = vw_LinkedPurchases.DistributorId AND s.Code = vw_LinkedPurchases.SupplierCode)
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = vw_LinkedPurchases.DistributorId AND l.Code = vw_LinkedPurchases.ItemCode)
    IF @DeleteInsert = 'true'
        DELETE FROM Purchases WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = Purchases.DistributorId AND k.VoucherDate = Purchases.VoucherDate)
    INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
                           BillDate, SupplierCode, ItemCode, PriceToStockiest, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
           BillDate, SupplierCode, ItemCode, PriceToStockiest, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedPurchases
    WHERE EXISTS (SELECT 1 FROM SupplierLink s WHERE s.DistributorId = UnlinkedPurchases.DistributorId AND s.Code = UnlinkedPurchases.SupplierCode)
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = UnlinkedPurchases.DistributorId AND l.Code = UnlinkedPurchases.ItemCode)
    DROP TABLE #Linked
END
