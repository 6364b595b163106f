-- AltaTec's posting (PostDataDeleteInsert): as prPostLinkedSales, for the adjustment files just imported (type OT): the
-- period's imported other transactions whose item codes are linked (ItemLink) replace its OtherTransaction rows.
CREATE PROCEDURE prPostLinkedOtherTransaction
    @DeleteInsert varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.ItemCode, u.Quantity,
           (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode) AS ItemId
    INTO #Linked
    FROM UnlinkedOtherTransaction u, DistributorDeletePeriod p
    WHERE p.DistributorId = u.DistributorId AND p.FileType IN ('OT', 'ADJUSTMENT') AND p.IsFileComplete = 1
      AND u.VoucherDate BETWEEN p.FromDate AND p.ToDate
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode AND ISNULL(l.TargetId, '') <> '')
    IF @DeleteInsert = 'true'
        DELETE FROM OtherTransaction WHERE EXISTS (SELECT 1 FROM DistributorDeletePeriod p WHERE p.DistributorId = OtherTransaction.DistributorId
            AND p.FileType IN ('OT', 'ADJUSTMENT') AND p.IsFileComplete = 1 AND OtherTransaction.VoucherDate BETWEEN p.FromDate AND p.ToDate)
    INSERT INTO OtherTransaction (DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, ItemId, ItemCode, Quantity, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedOtherTransaction WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = UnlinkedOtherTransaction.DistributorId
        AND k.VoucherNumber = UnlinkedOtherTransaction.VoucherNumber AND k.VoucherDate = UnlinkedOtherTransaction.VoucherDate AND k.ItemCode = UnlinkedOtherTransaction.ItemCode)
    DELETE FROM DistributorDeletePeriod WHERE FileType IN ('OT', 'ADJUSTMENT') AND IsFileComplete = 1
    DROP TABLE #Linked
END
