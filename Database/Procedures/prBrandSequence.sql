-- The brands (SUBGROUPMASTER, group BRAND) in their display order (SubGroupMasterSequence), then by alias:
-- 126's DistributorAllocation ticks them by Alias.
CREATE PROCEDURE prBrandSequence
AS
BEGIN
    SET NOCOUNT ON
    SELECT s.Id, q.DisplayOrder AS SerialNo, s.Name, s.Alias
    FROM SubGroupMaster s
    LEFT JOIN SubGroupMasterSequence q ON q.SubGroupId = s.Id
    WHERE s.GroupId = 'BRAND'
    ORDER BY q.DisplayOrder, s.Alias
END
