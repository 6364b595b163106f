-- AltaTec's posting (PostData), as SP_CustomerLinkDiff for the supplier codes of the imported purchases
-- (UnlinkedPurchases): each that its distributor has not linked yet is linked to the distributor's unknown supplier
-- (PDistributor.UnkSupplierId), dated the import's day (@Date, dd/MMM/yyyy).
CREATE PROCEDURE SP_SupplierLinkDiff
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SupplierLink (DistributorId, Code, Name, TargetId, InsertDate)
    SELECT DISTINCT u.DistributorId, u.SupplierCode, '', d.UnkSupplierId, CONVERT(datetime, REPLACE(@Date, '/', ' '), 106)
    FROM UnlinkedPurchases u, PDistributor d
    WHERE d.DistributorId = u.DistributorId AND ISNULL(d.UnkSupplierId, '') <> ''
      AND NOT EXISTS (SELECT 1 FROM SupplierLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.SupplierCode)
END
