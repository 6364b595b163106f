-- AltaTec's differential posting (PostData, 302's Import One Distributor IFI And Differential): the lines that changed day
-- files no longer hold (UNLINKEDSALES_DEL) leave Sales, or UnlinkedSales where they still wait, and are logged in
-- UNLINKEDSALES_DEL_LOG; then every imported line (UnlinkedSales) whose customer and item codes are linked goes to Sales
-- and leaves UnlinkedSales. @Date is the import's day.
CREATE PROCEDURE prPostLinkedDiffSales
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Sales WHERE EXISTS (SELECT 1 FROM UNLINKEDSALES_DEL d WHERE d.DistributorId = Sales.DistributorId
        AND d.VoucherNumber = Sales.VoucherNumber AND d.VoucherDate = Sales.VoucherDate AND d.CustomerCode = Sales.CustomerCode
        AND d.ItemCode = Sales.ItemCode AND d.SaleQuantity = Sales.SaleQuantity AND ISNULL(d.FreeQuantity, 0) = ISNULL(Sales.FreeQuantity, 0))
    DELETE FROM UnlinkedSales WHERE EXISTS (SELECT 1 FROM UNLINKEDSALES_DEL d WHERE d.DistributorId = UnlinkedSales.DistributorId
        AND d.VoucherNumber = UnlinkedSales.VoucherNumber AND d.VoucherDate = UnlinkedSales.VoucherDate AND d.CustomerCode = UnlinkedSales.CustomerCode
        AND d.ItemCode = UnlinkedSales.ItemCode AND d.SaleQuantity = UnlinkedSales.SaleQuantity AND ISNULL(d.FreeQuantity, 0) = ISNULL(UnlinkedSales.FreeQuantity, 0))
    INSERT INTO UNLINKEDSALES_DEL_LOG (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, LogDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, GETDATE() FROM UNLINKEDSALES_DEL
    DELETE FROM UNLINKEDSALES_DEL
    SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.CustomerCode, u.ItemCode, u.SaleQuantity, u.FreeQuantity,
           u.ChalanNumber, u.ChalanDate, u.PRST,
           (SELECT MAX(c.TargetId) FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode) AS CustomerId,
           (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode) AS ItemId
    INTO #Linked
    FROM UnlinkedSales u
    WHERE EXISTS (SELECT 1 FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode AND ISNULL(c.TargetId, '') <> '')
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode AND ISNULL(l.TargetId, '') <> '')
    INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, ChalanNumber,
                       ChalanDate, CustomerCode, ItemCode, PriceToStockiest, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, ChalanNumber,
           ChalanDate, CustomerCode, ItemCode, PRST, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedSales WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = UnlinkedSales.DistributorId
        AND k.VoucherNumber = UnlinkedSales.VoucherNumber AND k.VoucherDate = UnlinkedSales.VoucherDate AND k.ItemCode = UnlinkedSales.ItemCode)
    DROP TABLE #Linked
END
