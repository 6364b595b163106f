-- The area tree's nodes (AreaTree) with their names (SubGroupMaster, group 'AREA') and levels.
CREATE VIEW VW_AREATREE AS
SELECT t.AreaId AS AREAID, s.Name AS AREANAME, t.ParentId, t.LevelId
FROM AreaTree t
INNER JOIN SubGroupMaster s ON s.Id = t.AreaId AND s.GroupId = 'AREA'
