-- The area and every area below it in AreaTree (AreaId under ParentId).
CREATE FUNCTION fnGetAreaChildren (@AreaId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Children (AreaCode) AS (
        SELECT CAST(@AreaId AS varchar(15))
        UNION ALL
        SELECT t.AreaId FROM AreaTree t INNER JOIN Children c ON t.ParentId = c.AreaCode
    )
    SELECT AreaCode FROM Children
