-- The purchase and sales dump for Tableau (090's TableauPurchaseSalesDump), written from its page: the purchases and
-- the sales between @FromDate and @ToDate of the distributors allocated to @UserId or to the users below it, of the
-- items of the chosen divisions (@Items: the divisions' ids, each in quotes, comma separated: '1','2').
CREATE PROCEDURE sp_TableauPurchaseSalesDump
    @UserId varchar(15),
    @FromDate datetime,
    @ToDate datetime,
    @Items varchar(max)
AS
BEGIN
    SELECT 'Purchase' AS TransactionType, d.ERPCode AS DistributorCode, d.Distributor, p.VoucherNumber,
        CONVERT(varchar(10), p.VoucherDate, 120) AS VoucherDate, i.Division, i.ERPCode AS ItemCode, i.Item,
        p.PurchaseQuantity AS Quantity, p.FreeQuantity
    FROM Purchases p
    INNER JOIN PDistributor d ON d.DistributorId = p.DistributorId
    INNER JOIN PItem i ON i.ItemId = p.ItemId
    WHERE p.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
        AND p.VoucherDate BETWEEN @FromDate AND @ToDate
        AND CHARINDEX('''' + i.DivisionId + '''', @Items) > 0
    UNION ALL
    SELECT 'Sale', d.ERPCode, d.Distributor, s.VoucherNumber, CONVERT(varchar(10), s.VoucherDate, 120), i.Division,
        i.ERPCode, i.Item, s.SaleQuantity, s.FreeQuantity
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
        AND s.VoucherDate BETWEEN @FromDate AND @ToDate
        AND CHARINDEX('''' + i.DivisionId + '''', @Items) > 0
    ORDER BY 1, 2, 5, 4
END
