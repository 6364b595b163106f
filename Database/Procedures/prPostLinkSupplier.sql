-- Posts the supplier links changed since the last run (IsLinkUpdated) to the distributors' purchases: each
-- purchase line of that distributor and supplier code takes the linked supplier. Then the links are marked posted.
CREATE PROCEDURE prPostLinkSupplier
AS
BEGIN
    UPDATE Purchases SET SupplierId = (SELECT MAX(l.TargetId) FROM SupplierLink l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Purchases.DistributorId AND l.Code = Purchases.SupplierCode)
    WHERE EXISTS (SELECT 1 FROM SupplierLink l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Purchases.DistributorId AND l.Code = Purchases.SupplierCode)
    UPDATE Purchases SET SupplierId = (SELECT MAX(l.TargetId) FROM SupplierLog l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Purchases.DistributorId AND l.Code = Purchases.SupplierCode)
    WHERE EXISTS (SELECT 1 FROM SupplierLog l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Purchases.DistributorId AND l.Code = Purchases.SupplierCode)
    UPDATE SupplierLink SET IsLinkUpdated = 0 WHERE IsLinkUpdated = 1
    UPDATE SupplierLog SET IsLinkUpdated = 0 WHERE IsLinkUpdated = 1
END
