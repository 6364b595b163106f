-- Each distributor's item codes with the company item each is linked to (none where TargetId is empty): the
-- Distributor Item Link Report shows every column but DistributorId, in this order.
CREATE VIEW VW_LINK_ITEM
AS
SELECT l.DistributorId, d.ERPCode AS [ERP Code], d.Distributor, l.Code AS [Item Code], l.Name AS [Item Name],
       i.ItemId AS [Company Item Id], i.Item AS [Company Item]
FROM ItemLink l
JOIN PDistributor d ON d.DistributorId = l.DistributorId
LEFT JOIN PItem i ON i.ItemId = l.TargetId
