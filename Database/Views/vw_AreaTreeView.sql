-- Each area (AreaTree) under its parent, with its name (SubGroupMaster, group 'AREA') as ChildName.
CREATE VIEW vw_AreaTreeView AS
SELECT t.AreaId, s.Name AS ChildName, t.ParentId, t.LevelId
FROM AreaTree t
INNER JOIN SubGroupMaster s ON s.Id = t.AreaId AND s.GroupId = 'AREA'
