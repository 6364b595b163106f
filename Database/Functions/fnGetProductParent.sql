-- A node of the product tree (ProductHierarchy) and every node above it, each with its name and alias
-- (SubGroupMaster): 249's ItemDetails files a new item under each level's node.
CREATE FUNCTION fnGetProductParent (@ChildId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Tree (UserCode) AS (
        SELECT CAST(@ChildId AS varchar(15))
        UNION ALL
        SELECT p.ParentId FROM ProductHierarchy p INNER JOIN Tree t ON p.ChildId = t.UserCode WHERE p.ParentId IS NOT NULL
    )
    SELECT t.UserCode AS USERCODE, s.Name AS USERNAME, s.Alias AS SHORTNAME
    FROM Tree t INNER JOIN SubGroupMaster s ON s.Id = t.UserCode
