-- AltaTec's differential posting (PostData), as prPostLinkedDiffSales for adjustments: the lines gone from changed files
-- (UNLINKEDOTHERTRANSACTION_DEL) leave OtherTransaction or UnlinkedOtherTransaction, then the imported lines whose item
-- codes are linked (ItemLink) go to OtherTransaction and leave UnlinkedOtherTransaction.
CREATE PROCEDURE prPostLinkedDiffOtherTransaction
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM OtherTransaction WHERE EXISTS (SELECT 1 FROM UNLINKEDOTHERTRANSACTION_DEL d WHERE d.DistributorId = OtherTransaction.DistributorId
        AND d.VoucherNumber = OtherTransaction.VoucherNumber AND d.VoucherDate = OtherTransaction.VoucherDate
        AND d.ItemCode = OtherTransaction.ItemCode AND d.Quantity = OtherTransaction.Quantity)
    DELETE FROM UnlinkedOtherTransaction WHERE EXISTS (SELECT 1 FROM UNLINKEDOTHERTRANSACTION_DEL d WHERE d.DistributorId = UnlinkedOtherTransaction.DistributorId
        AND d.VoucherNumber = UnlinkedOtherTransaction.VoucherNumber AND d.VoucherDate = UnlinkedOtherTransaction.VoucherDate
        AND d.ItemCode = UnlinkedOtherTransaction.ItemCode AND d.Quantity = UnlinkedOtherTransaction.Quantity)
    DELETE FROM UNLINKEDOTHERTRANSACTION_DEL
    SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.ItemCode, u.Quantity,
           (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode) AS ItemId
    INTO #Linked
    FROM UnlinkedOtherTransaction u
    WHERE EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode AND ISNULL(l.TargetId, '') <> '')
    INSERT INTO OtherTransaction (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedOtherTransaction WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = UnlinkedOtherTransaction.DistributorId
        AND k.VoucherNumber = UnlinkedOtherTransaction.VoucherNumber AND k.VoucherDate = UnlinkedOtherTransaction.VoucherDate AND k.ItemCode = UnlinkedOtherTransaction.ItemCode)
    DROP TABLE #Linked
END
