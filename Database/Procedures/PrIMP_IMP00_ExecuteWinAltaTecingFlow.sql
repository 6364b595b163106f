-- The importing flow: the waiting sales lines (IMP00_Sales, Status 1) of the distributors in @DistributorId (their ids
-- as numbers, comma separated, as the list gives them; '' for all) go to Sales where both the distributor's customer
-- code and item code are linked (CustomerLink, ItemLink with a TargetId), to UnlinkedSales where not, and are marked
-- imported (Status 4) by @LoginId.
CREATE PROCEDURE PrIMP_IMP00_ExecuteWinAltaTecingFlow
    @DistributorId varchar(max) = '',
    @LoginId varchar(15) = ''
AS
BEGIN
    SELECT s.Id, s.DistributorId, s.VoucherNumber, s.VoucherDate, s.CustomerCode, s.ItemCode, s.SaleQuantity, s.FreeQuantity,
           (SELECT NULLIF(MAX(c.TargetId), '') FROM CustomerLink c WHERE c.DistributorId = s.DistributorId AND c.Code = s.CustomerCode) AS CustomerId,
           (SELECT NULLIF(MAX(i.TargetId), '') FROM ItemLink i WHERE i.DistributorId = s.DistributorId AND i.Code = s.ItemCode) AS ItemId
    INTO #Lines
    FROM IMP00_Sales s
    WHERE s.Status = 1
      AND (ISNULL(@DistributorId, '') = '' OR ',' + REPLACE(@DistributorId, ' ', '') + ',' LIKE '%,' + CAST(CAST(s.DistributorId AS int) AS varchar(15)) + ',%')

    INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, CustomerCode, ItemCode, LastEditDate)
    SELECT DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, CustomerCode, ItemCode, GETDATE()
    FROM #Lines WHERE CustomerId IS NOT NULL AND ItemId IS NOT NULL

    INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity)
    SELECT DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity
    FROM #Lines WHERE CustomerId IS NULL OR ItemId IS NULL

    UPDATE IMP00_Sales SET Status = 4, ImportedBy = @LoginId, ImportedOn = GETDATE() WHERE Id IN (SELECT Id FROM #Lines)

    DROP TABLE #Lines
END
