-- Customers (outlets) with their user's name and area, their customer group, octroi zone and licence type (126's
-- DistributorAllocation rules name the last two).
CREATE VIEW VW_CUSTOMERMASTER
AS
SELECT c.Id, c.UserId, u.Name, u.AreaId, p.CustomerGroupId, p.CustomerGroup, p.OctroiZoneId, p.LicenceTypeId
FROM CustomerMaster c
INNER JOIN UserMaster u ON u.Id = c.UserId
LEFT JOIN PCustomer p ON p.CustomerId = c.Id
