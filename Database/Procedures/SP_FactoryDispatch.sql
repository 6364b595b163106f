-- Factory dispatch entries: the company's invoices to its distributors (COMPANYPURCHASES), a row an invoice and
-- item, newest first. The first four columns are text; the page right-aligns the rest (quantities, rate, value).
CREATE PROCEDURE SP_FactoryDispatch
AS
BEGIN
    SET NOCOUNT ON
    SELECT ISNULL(d.Distributor, c.DistributorId) AS Distributor, c.VoucherNumber AS [Invoice No],
        CONVERT(varchar(11), c.VoucherDate, 106) AS [Invoice Date], ISNULL(i.Item, c.ItemCode) AS Item,
        ISNULL(c.PurchaseQuantity, 0) AS Quantity, ISNULL(c.FreeQuantity, 0) AS [Free Quantity],
        ISNULL(c.PriceToStockiest, 0) AS Rate,
        CONVERT(decimal(18,2), ISNULL(c.PurchaseQuantity, 0) * ISNULL(c.PriceToStockiest, 0)) AS Value
    FROM CompanyPurchases c
    LEFT JOIN PDistributor d ON d.DistributorId = c.DistributorId
    LEFT JOIN PItem i ON i.ItemId = c.ItemId
    ORDER BY c.VoucherDate DESC, c.VoucherNumber, Item
END
