-- Customers (outlets) with their user's name and area and their customer group.
CREATE VIEW VW_CUSTOMERMASTER
AS
SELECT c.Id, c.UserId, u.Name, u.AreaId, p.CustomerGroupId, p.CustomerGroup
FROM CustomerMaster c
INNER JOIN UserMaster u ON u.Id = c.UserId
LEFT JOIN PCustomer p ON p.CustomerId = c.Id
