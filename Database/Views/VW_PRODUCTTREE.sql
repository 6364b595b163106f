-- The product tree's nodes with their names and levels.
CREATE VIEW VW_PRODUCTTREE AS
SELECT h.ChildId, h.ParentId, s.Name, s.Alias, h.LevelId, l.LevelName
FROM ProductHierarchy h
INNER JOIN SubGroupMaster s ON s.Id = h.ChildId AND s.GroupId = 'PRODUCTHIERARCHY'
INNER JOIN ProductLevelSequence l ON l.LevelId = h.LevelId
