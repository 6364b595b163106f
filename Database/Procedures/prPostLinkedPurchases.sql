-- AltaTec's posting (PostDataDeleteInsert): as prPostLinkedSales, for the purchase files just imported (type DN): the
-- period's imported purchases whose supplier and item codes are linked (vw_LinkedPurchases) replace its Purchases.
CREATE PROCEDURE prPostLinkedPurchases
    @DeleteInsert varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.SupplierCode, u.ItemCode, u.PurchaseQuantity, u.FreeQuantity,
           u.BillNumber, u.BillDate, u.PriceToStockiest, u.SupplierId, u.ItemId
    INTO #Linked
    FROM vw_LinkedPurchases u, DistributorDeletePeriod p
    WHERE p.DistributorId = u.DistributorId AND p.FileType IN ('DN', 'PURCHASE') AND p.IsFileComplete = 1
      AND u.VoucherDate BETWEEN p.FromDate AND p.ToDate
      AND EXISTS (SELECT 1 FROM SupplierLink s WHERE s.DistributorId = u.DistributorId AND s.Code = u.SupplierCode AND ISNULL(s.TargetId, '') <> '')
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode AND ISNULL(l.TargetId, '') <> '')
    IF @DeleteInsert = 'true'
        DELETE FROM Purchases WHERE EXISTS (SELECT 1 FROM DistributorDeletePeriod p WHERE p.DistributorId = Purchases.DistributorId
            AND p.FileType IN ('DN', 'PURCHASE') AND p.IsFileComplete = 1 AND Purchases.VoucherDate BETWEEN p.FromDate AND p.ToDate)
    INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
                           BillDate, SupplierCode, ItemCode, PriceToStockiest, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, BillNumber,
           BillDate, SupplierCode, ItemCode, PriceToStockiest, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedPurchases WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = UnlinkedPurchases.DistributorId
        AND k.VoucherNumber = UnlinkedPurchases.VoucherNumber AND k.VoucherDate = UnlinkedPurchases.VoucherDate AND k.ItemCode = UnlinkedPurchases.ItemCode)
    DELETE FROM DistributorDeletePeriod WHERE FileType IN ('DN', 'PURCHASE') AND IsFileComplete = 1
    DROP TABLE #Linked
END
