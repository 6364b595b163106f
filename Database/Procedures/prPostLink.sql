-- 238's Post Link: posts the customer links changed since the last run (IsLinkUpdated) to the distributors' sales:
-- each sale line of that distributor and customer code takes the linked customer, and where a past link (CustomerLog)
-- covers the sale's date, that link's customer. Then the links are marked posted.
CREATE PROCEDURE prPostLink
AS
BEGIN
    UPDATE Sales SET CustomerId = (SELECT MAX(l.TargetId) FROM CustomerLink l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Sales.DistributorId AND l.Code = Sales.CustomerCode)
    WHERE EXISTS (SELECT 1 FROM CustomerLink l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Sales.DistributorId AND l.Code = Sales.CustomerCode)
    UPDATE Sales SET CustomerId = (SELECT MAX(l.TargetId) FROM CustomerLog l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Sales.DistributorId AND l.Code = Sales.CustomerCode
          AND Sales.VoucherDate >= l.FromDate AND Sales.VoucherDate <= l.ToDate)
    WHERE EXISTS (SELECT 1 FROM CustomerLog l
        WHERE l.IsLinkUpdated = 1 AND l.DistributorId = Sales.DistributorId AND l.Code = Sales.CustomerCode
          AND Sales.VoucherDate >= l.FromDate AND Sales.VoucherDate <= l.ToDate)
    UPDATE CustomerLink SET IsLinkUpdated = 0 WHERE IsLinkUpdated = 1
    UPDATE CustomerLog SET IsLinkUpdated = 0 WHERE IsLinkUpdated = 1
END
