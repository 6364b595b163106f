-- Area jumping report (186's CustomerAreaJumpingReport): the customers that bought an item in the month
-- (@FromDate to @ToDate, 'dd-MMM-yyyy') from a distributor other than their default distributor for that
-- item on that day (DefaultDistributor), billed by the distributors in the user's area (@AreaId and the
-- areas below it; empty: all) or the one chosen (@DistributorId; empty: all). The page passes the user,
-- the item classification and the default UOM too; the quantities are in the items' own units.
CREATE PROCEDURE prCustomerAreaJumpingReport
    @UserId varchar(15),
    @AreaId varchar(15),
    @DistributorId varchar(15),
    @ItemClassification varchar(max),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @UOM varchar(15)
AS
BEGIN
    SELECT c.Party AS Customer, i.Item AS Item, dd.Distributor AS [Default Distributor], d.Distributor AS [Billed By],
           SUM(s.SaleQuantity) AS Quantity
    FROM Sales s
    INNER JOIN DefaultDistributor f ON f.CustomerId = s.CustomerId AND f.ItemId = s.ItemId
        AND s.VoucherDate >= f.FromDate AND (f.ToDate IS NULL OR s.VoucherDate <= f.ToDate)
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PDistributor dd ON dd.DistributorId = f.DistributorId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.DistributorId <> f.DistributorId
      AND s.VoucherDate BETWEEN CONVERT(datetime, @FromDate) AND CONVERT(datetime, @ToDate)
      AND (ISNULL(@DistributorId, '') = '' OR s.DistributorId = @DistributorId)
      AND (ISNULL(@AreaId, '') = '' OR d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))
    GROUP BY c.Party, i.Item, dd.Distributor, d.Distributor
    ORDER BY c.Party, i.Item, d.Distributor
END
