-- The area and every area above it in AREATREE (AreaId under ParentId), as AREACODE.
CREATE FUNCTION fnGetUserAreaParent (@AreaId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Parents (AreaCode) AS (
        SELECT CAST(@AreaId AS varchar(15))
        UNION ALL
        SELECT t.ParentId FROM AreaTree t INNER JOIN Parents p ON t.AreaId = p.AreaCode WHERE t.ParentId IS NOT NULL AND t.ParentId <> ''
    )
    SELECT AreaCode AS AREACODE FROM Parents
