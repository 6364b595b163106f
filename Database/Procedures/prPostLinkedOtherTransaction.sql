-- AltaTec's posting (PostDataDeleteInsert): the imported other transactions (UnlinkedOtherTransaction) whose item codes
-- are linked (ItemLink) go to OtherTransaction with the linked item; with @DeleteInsert 'true' they replace the
-- distributor's posted ones of the same days. The posted lines leave UnlinkedOtherTransaction.
CREATE PROCEDURE prPostLinkedOtherTransaction
    @DeleteInsert varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.ItemCode, u.Quantity,
           (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode) AS ItemId
    INTO #Linked
    FROM UnlinkedOtherTransaction u
    WHERE EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode)
    IF @DeleteInsert = 'true'
        DELETE FROM OtherTransaction WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = OtherTransaction.DistributorId AND k.VoucherDate = OtherTransaction.VoucherDate)
    INSERT INTO OtherTransaction (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedOtherTransaction
    WHERE EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = UnlinkedOtherTransaction.DistributorId AND l.Code = UnlinkedOtherTransaction.ItemCode)
    DROP TABLE #Linked
END
