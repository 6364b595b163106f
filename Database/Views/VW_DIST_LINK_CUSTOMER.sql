-- Each distributor's party codes with the customer each is linked to (242's Distributor Customer Link Report lists
-- the chosen distributors' by the distributor's short name (Alias), then the customer's name).
CREATE VIEW VW_DIST_LINK_CUSTOMER
AS
SELECT l.DistributorId, d.Distributor, d.DistributorAlias AS Alias, l.Code, l.Name AS Party,
       l.TargetId AS CustomerId, u.Name
FROM CustomerLink l
INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId
LEFT JOIN CustomerMaster c ON c.Id = l.TargetId
LEFT JOIN UserMaster u ON u.Id = c.UserId
