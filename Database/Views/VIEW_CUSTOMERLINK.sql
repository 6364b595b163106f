-- Distributors' party codes with the customer each is linked to (TargetId).
CREATE VIEW VIEW_CUSTOMERLINK
AS
SELECT l.Id, l.DistributorId, u.Name, l.Code, l.TargetId AS CustomerId, l.Name AS Customer,
       l.LicenceType, l.LicenceNo, l.PinCode, l.Address
FROM CustomerLink l
LEFT JOIN DistributorMaster d ON d.Id = l.DistributorId
LEFT JOIN UserMaster u ON u.Id = d.UserId
