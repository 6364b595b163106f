-- 326's UnBilled Outlet Report: the outlets that their distributors have billed (Sales) but that were billed none of
-- the brands or items chosen in @Month of @Year. @Granularity is the page's choice ('Brand' or 'Item'), @Selection
-- the chosen ids as the page sends them, each quoted, comma-separated ('id1','id2'); @LoginId the user's login.
CREATE PROCEDURE prUnBilledOutletReport
    @LoginId varchar(50),
    @Month int,
    @Year int,
    @Granularity varchar(20),
    @Selection varchar(8000)
AS
BEGIN
    SET NOCOUNT ON
    SELECT d.Distributor, c.CustomerId AS OutletId, c.Party AS Outlet, MAX(s.VoucherDate) AS LastBilledOn
    FROM Sales s
    JOIN PCustomer c ON c.CustomerId = s.CustomerId
    JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE NOT EXISTS (SELECT 1 FROM Sales b JOIN PItem i ON i.ItemId = b.ItemId
                      WHERE b.CustomerId = s.CustomerId AND MONTH(b.VoucherDate) = @Month AND YEAR(b.VoucherDate) = @Year
                        AND CHARINDEX('''' + CASE WHEN @Granularity = 'Brand' THEN i.BrandId ELSE i.ItemId END + '''', @Selection) > 0)
    GROUP BY d.Distributor, c.CustomerId, c.Party
    ORDER BY d.Distributor, c.Party
END
