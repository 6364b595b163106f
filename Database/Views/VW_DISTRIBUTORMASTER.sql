-- Distributors with their user's name, area and branch, and the dates of their latest sales.
CREATE VIEW VW_DISTRIBUTORMASTER
AS
SELECT d.Id, d.Alias, u.Name, d.UserId, u.ERPCode, u.AreaId, a.Name AS Area, u.BranchId, b.Name AS Branch,
       (SELECT MAX(s.VoucherDate) FROM Sales s WHERE s.DistributorId = d.Id) AS LastInvoiceDate,
       (SELECT MAX(s.LastEditDate) FROM Sales s WHERE s.DistributorId = d.Id) AS ImportDate
FROM DistributorMaster d
INNER JOIN UserMaster u ON u.Id = d.UserId
LEFT JOIN SubGroupMaster a ON a.GroupId = 'AREA' AND a.Id = u.AreaId
LEFT JOIN SubGroupMaster b ON b.GroupId = 'BRANCH' AND b.Id = u.BranchId
