-- The area and every area below it in AreaTree, each with its level (AreaTree's LevelId), its parent and its name
-- (SubGroupMaster); the pages take the one at a level (convert(int, arealevel)) or the children of a parent.
CREATE FUNCTION fnGetTreeAreaChildren (@AreaId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Tree (AreaCode, ParentCode, AreaLevel) AS (
        SELECT a.AreaId, a.ParentId, a.LevelId FROM AreaTree a WHERE a.AreaId = @AreaId
        UNION ALL
        SELECT a.AreaId, a.ParentId, a.LevelId FROM AreaTree a INNER JOIN Tree t ON a.ParentId = t.AreaCode
    )
    SELECT t.AreaLevel AS AREALEVEL, t.ParentCode AS PARENTCODE, t.AreaCode AS AREACODE, s.Name AS AREANAME
    FROM Tree t LEFT JOIN SubGroupMaster s ON s.Id = t.AreaCode
