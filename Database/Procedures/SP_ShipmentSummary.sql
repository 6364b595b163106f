-- The shipments (Sales) of the items whose brand carries @BrandAlias: each distributor's and item's invoices,
-- quantity and free quantity (078's ShipmentSummary).
CREATE PROCEDURE SP_ShipmentSummary
    @BrandAlias varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    SELECT ISNULL(d.Distributor, s.DistributorId) AS Distributor, i.Item,
           COUNT(DISTINCT s.VoucherNumber) AS Invoices, SUM(ISNULL(s.SaleQuantity, 0)) AS Quantity,
           SUM(ISNULL(s.FreeQuantity, 0)) AS [Free Quantity]
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE i.BrandAlias = @BrandAlias
    GROUP BY ISNULL(d.Distributor, s.DistributorId), i.Item
    ORDER BY Distributor, i.Item
END
