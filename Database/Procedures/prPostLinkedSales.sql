-- AltaTec's posting (PostDataDeleteInsert): the imported sales (UnlinkedSales) whose customer and item codes are linked
-- (CustomerLink, ItemLink) go to Sales with the linked customer and item; with @DeleteInsert 'true' they replace the
-- distributor's posted sales of the same days. The posted lines leave UnlinkedSales.
CREATE PROCEDURE prPostLinkedSales
    @DeleteInsert varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.DistributorId, u.VoucherNumber, u.VoucherDate, u.CustomerCode, u.ItemCode, u.SaleQuantity, u.FreeQuantity,
           u.ChalanNumber, u.ChalanDate, u.PRST,
           (SELECT MAX(c.TargetId) FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode) AS CustomerId,
           (SELECT MAX(l.TargetId) FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode) AS ItemId
    INTO #Linked
    FROM UnlinkedSales u
    WHERE EXISTS (SELECT 1 FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode)
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode)
    IF @DeleteInsert = 'true'
        DELETE FROM Sales WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = Sales.DistributorId AND k.VoucherDate = Sales.VoucherDate)
    INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, ChalanNumber,
                       ChalanDate, CustomerCode, ItemCode, PriceToStockiest, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, ChalanNumber,
           ChalanDate, CustomerCode, ItemCode, PRST, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedSales
    WHERE EXISTS (SELECT 1 FROM CustomerLink c WHERE c.DistributorId = UnlinkedSales.DistributorId AND c.Code = UnlinkedSales.CustomerCode)
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = UnlinkedSales.DistributorId AND l.Code = UnlinkedSales.ItemCode)
    DROP TABLE #Linked
END
