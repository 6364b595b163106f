-- 136's Unknown Party List (BoxSaleSummary.aspx): the distributor's parties (CustomerLink rows) not yet linked to a
-- company customer (no TargetId), with what the distributor sold them (Sales by CustomerCode). @Distributor: the
-- distributor's id.
CREATE PROCEDURE prUnknownPartyList
    @Distributor varchar(15)
AS
BEGIN
    SELECT l.Code AS [Party Code], l.Name AS [Party Name], l.Address, l.LicenceType AS [Licence Type], l.LicenceNo AS [Licence No],
        (SELECT COUNT(DISTINCT s.VoucherNumber) FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.CustomerCode = l.Code) AS Bills,
        (SELECT ISNULL(SUM(s.SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.CustomerCode = l.Code) AS [Sale Quantity]
    FROM CustomerLink l
    WHERE l.DistributorId = @Distributor AND ISNULL(l.TargetId, '') = ''
    ORDER BY l.Name
END
