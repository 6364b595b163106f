-- SupplierLinkCSV's bulk update (when the SupplierLink_BulkUpdate setting is true): each row of the file links its
-- SupplierLink or SupplierLog row (by Id) to the company's supplier it names (its id padded to 15 digits), where that
-- supplier exists, marking the link changed (IsLinkUpdated) by the user. The page holds BlockImportingProcess while
-- the batch runs; the procedure frees it when done. 219's NewSuppLink sends one row for the supplier code its opener
-- (010's Supplier Link) names by distributor and code, with no row Id or table: that SupplierLink row is linked to the
-- supplier chosen, or, when the row is a removal (IsDelete), back to the distributor's unknown supplier.
CREATE PROCEDURE PrIMP_BulkUpdate_SupplierLink
    @Data SupplierLinkBulkUpdateType READONLY,
    @UserId varchar(15),
    @UpdatedThrough varchar(30),
    @SystemIP varchar(50)
AS
BEGIN
    UPDATE SupplierLink SET TargetId = RIGHT('000000000000000' + d.TargetId, 15), IsLinkUpdated = 1, UserId = @UserId, LastEditDate = GETDATE()
    FROM SupplierLink INNER JOIN @Data d ON CAST(SupplierLink.Id AS varchar(20)) = d.UniqueId
    WHERE UPPER(d.TableName) = 'SUPPLIERLINK' AND ISNULL(d.IsDelete, '0') = '0'
      AND EXISTS (SELECT 1 FROM PSupplier WHERE SupplierId = RIGHT('000000000000000' + d.TargetId, 15))

    UPDATE SupplierLog SET TargetId = RIGHT('000000000000000' + d.TargetId, 15), IsLinkUpdated = 1, UserId = @UserId, LastEditDate = GETDATE()
    FROM SupplierLog INNER JOIN @Data d ON CAST(SupplierLog.Id AS varchar(20)) = d.UniqueId
    WHERE UPPER(d.TableName) = 'SUPPLIERLOG' AND ISNULL(d.IsDelete, '0') = '0'
      AND EXISTS (SELECT 1 FROM PSupplier WHERE SupplierId = RIGHT('000000000000000' + d.TargetId, 15))

    UPDATE SupplierLink SET TargetId = CASE WHEN d.IsDelete IN ('1', 'True')
            THEN (SELECT UnkSupplierId FROM PDistributor WHERE DistributorId = SupplierLink.DistributorId) ELSE d.TargetId END,
        IsLinkUpdated = 1, UserId = @UserId, LastEditDate = GETDATE()
    FROM SupplierLink INNER JOIN @Data d ON SupplierLink.DistributorId = d.DistributorId AND SupplierLink.Code = d.Code
    WHERE CAST(ISNULL(NULLIF(d.UniqueId, ''), '0') AS float) = 0 AND ISNULL(d.TableName, '') = ''
      AND (d.IsDelete IN ('1', 'True') OR EXISTS (SELECT 1 FROM PSupplier WHERE SupplierId = d.TargetId))

    UPDATE Settings SET Name = '0', Remark = '' WHERE Id = 'BlockImportingProcess'
END
