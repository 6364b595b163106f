-- Invoice enquiry over the sales of the dealers allocated to the user or the users below it (fnGetDistributorOfUser).
-- @Condition is a WHERE fragment starting with " and", on SALES, PITEM, CUSTOMERLINK and PCUSTOMER (pc or its own name); the list
-- (@Mode 0) gets it with its quotes doubled, as Invoice Enquiry's search sends it. @Mode 0: one row an invoice with
-- its party, lines, quantity and value; @Mode 1: the lines of the invoices (product, quantities, rate, value);
-- @Mode 4: the invoice's change history, the lines logged in UNLINKEDSALES_DEL_LOG (@Condition on that table alone).
CREATE PROCEDURE prInvoiceInquery
    @UserId varchar(15),
    @Condition varchar(max) = NULL,
    @Mode varchar(5) = '0'
AS
BEGIN
    DECLARE @From varchar(max), @Sql varchar(max)
    SET @Condition = ISNULL(@Condition, '')
    IF @Mode = '0' SET @Condition = REPLACE(@Condition, '''''', '''')
    SET @From = ' FROM SALES INNER JOIN PDistributor d ON d.DistributorId = SALES.DistributorId'
        + ' LEFT JOIN PITEM ON PITEM.ItemId = SALES.ItemId'
        + ' LEFT JOIN CUSTOMERLINK ON CUSTOMERLINK.DistributorId = SALES.DistributorId AND CUSTOMERLINK.Code = SALES.CustomerCode'
        + ' LEFT JOIN PCUSTOMER pc ON pc.CustomerId = SALES.CustomerId'
        + ' LEFT JOIN PCUSTOMER ON PCUSTOMER.CustomerId = SALES.CustomerId'  -- the same party by its own name (TransactionTableProc's Pcustomer.ERPCODE)
        + ' WHERE SALES.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(''' + REPLACE(@UserId, '''', '''''') + ''')) ' + @Condition
    IF @Mode = '0'
        SET @Sql = 'SELECT d.Distributor AS Dealer, SALES.DistributorId AS DealerId, SALES.VoucherNumber AS [Invoice No],'
            + ' CONVERT(varchar(10), SALES.VoucherDate, 120) AS [Invoice Date], MAX(CUSTOMERLINK.Name) AS Party,'
            + ' MAX(pc.ERPCode) AS [JALTELIO Account Code], COUNT(*) AS Lines, SUM(SALES.SaleQuantity) AS Quantity,'
            + ' SUM(SALES.SaleQuantity * SALES.PriceToStockiest) AS Value' + @From
            + ' GROUP BY d.Distributor, SALES.DistributorId, SALES.VoucherNumber, SALES.VoucherDate'
            + ' ORDER BY SALES.VoucherDate DESC, SALES.VoucherNumber'
    ELSE IF @Mode = '1'
        SET @Sql = 'SELECT PITEM.ItemAlias AS [Product Code], PITEM.Item AS Product, SALES.SaleQuantity AS Quantity,'
            + ' SALES.FreeQuantity AS [Free Quantity], SALES.PriceToStockiest AS Rate,'
            + ' CONVERT(decimal(18,2), SALES.SaleQuantity * SALES.PriceToStockiest) AS Value' + @From
            + ' ORDER BY PITEM.ItemAlias'
    ELSE IF @Mode = '4'
        SET @Sql = 'SELECT UNLINKEDSALES_DEL_LOG.CustomerCode AS [Customer Code], UNLINKEDSALES_DEL_LOG.ItemCode AS [Item Code],'
            + ' UNLINKEDSALES_DEL_LOG.SaleQuantity AS Quantity, UNLINKEDSALES_DEL_LOG.FreeQuantity AS [Free Quantity],'
            + ' CONVERT(varchar(19), UNLINKEDSALES_DEL_LOG.LogDate, 120) AS [Log Date] FROM UNLINKEDSALES_DEL_LOG'
            + ' WHERE UNLINKEDSALES_DEL_LOG.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(''' + REPLACE(@UserId, '''', '''''') + ''')) ' + @Condition
            + ' ORDER BY UNLINKEDSALES_DEL_LOG.LogDate, UNLINKEDSALES_DEL_LOG.ItemCode'
    IF @Sql IS NOT NULL EXEC (@Sql)
END
