-- AltaTec's posting (PostDataDeleteInsert): each sales file imported whole (DistributorDeletePeriod, type IN, complete)
-- replaces the distributor's posted sales of its period: with @DeleteInsert 'true' its Sales of the period go, then the
-- period's imported lines (UnlinkedSales) whose customer and item codes are linked (CustomerLink, ItemLink) go to Sales
-- with the linked customer and item and leave UnlinkedSales; the rest wait there to be linked. The periods are then
-- posted and leave DistributorDeletePeriod.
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
    FROM UnlinkedSales u, DistributorDeletePeriod p
    WHERE p.DistributorId = u.DistributorId AND p.FileType IN ('IN', 'SALE') AND p.IsFileComplete = 1
      AND u.VoucherDate BETWEEN p.FromDate AND p.ToDate
      AND EXISTS (SELECT 1 FROM CustomerLink c WHERE c.DistributorId = u.DistributorId AND c.Code = u.CustomerCode AND ISNULL(c.TargetId, '') <> '')
      AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode AND ISNULL(l.TargetId, '') <> '')
    IF @DeleteInsert = 'true'
        DELETE FROM Sales WHERE EXISTS (SELECT 1 FROM DistributorDeletePeriod p WHERE p.DistributorId = Sales.DistributorId
            AND p.FileType IN ('IN', 'SALE') AND p.IsFileComplete = 1 AND Sales.VoucherDate BETWEEN p.FromDate AND p.ToDate)
    INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, ChalanNumber,
                       ChalanDate, CustomerCode, ItemCode, PriceToStockiest, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, ChalanNumber,
           ChalanDate, CustomerCode, ItemCode, PRST, GETDATE()
    FROM #Linked
    DELETE FROM UnlinkedSales WHERE EXISTS (SELECT 1 FROM #Linked k WHERE k.DistributorId = UnlinkedSales.DistributorId
        AND k.VoucherNumber = UnlinkedSales.VoucherNumber AND k.VoucherDate = UnlinkedSales.VoucherDate AND k.ItemCode = UnlinkedSales.ItemCode)
    DELETE FROM DistributorDeletePeriod WHERE FileType IN ('IN', 'SALE') AND IsFileComplete = 1
    DROP TABLE #Linked
END
