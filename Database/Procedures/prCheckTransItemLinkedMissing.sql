-- Data QC, item link against transactions: the sales lines of the distributors in the user's areas (UserAreaMapping;
-- @DistributorId '': all of them) whose item code the distributor has not linked (no ItemLink with a TargetId) or has
-- linked to another item than the one the line was posted with; one row a distributor, code and the two items.
CREATE PROCEDURE prCheckTransItemLinkedMissing
    @UserId varchar(15),
    @DistributorId varchar(15)
AS
BEGIN
    SELECT d.Distributor, s.ItemCode, ISNULL(l.Name, '') AS ItemName, ISNULL(p.Item, '') AS PostedItem,
           ISNULL(t.Item, '') AS LinkedItem, COUNT(*) AS Lines, SUM(ISNULL(s.SaleQuantity, 0)) AS SaleQuantity
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN ItemLink l ON l.DistributorId = s.DistributorId AND l.Code = s.ItemCode
    LEFT JOIN PItem p ON p.ItemId = s.ItemId
    LEFT JOIN PItem t ON t.ItemId = l.TargetId
    WHERE d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping u WHERE u.UserId = @UserId AND a.AreaParentId LIKE '%' + u.UserAreaId + '%')
      AND (@DistributorId = '' OR s.DistributorId = @DistributorId)
      AND (ISNULL(l.TargetId, '') = '' OR l.TargetId <> ISNULL(s.ItemId, ''))
    GROUP BY d.Distributor, s.ItemCode, l.Name, p.Item, t.Item
    ORDER BY d.Distributor, s.ItemCode
END
