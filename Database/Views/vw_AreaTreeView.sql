-- Each area (AreaTree) under its parent, with its name (SubGroupMaster, group 'AREA') as ChildName and its parent's
-- name as Parent (323's ViewAreaTree finds the areas under India by it).
CREATE VIEW vw_AreaTreeView AS
SELECT t.AreaId, s.Name AS ChildName, t.ParentId, t.LevelId, p.Name AS Parent
FROM AreaTree t
INNER JOIN SubGroupMaster s ON s.Id = t.AreaId AND s.GroupId = 'AREA'
LEFT JOIN SubGroupMaster p ON p.Id = t.ParentId AND p.GroupId = 'AREA'
