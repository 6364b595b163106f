-- The user and every user below it in OrganizationTree, each with its parent (PARENTCODE NULL for the user
-- itself, the tree's root).
CREATE FUNCTION fnGetParentTree (@UserId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Tree (UserCode, ParentCode) AS (
        SELECT CAST(@UserId AS varchar(15)), CAST(NULL AS varchar(15))
        UNION ALL
        SELECT o.UserId, o.ParentId FROM OrganizationTree o INNER JOIN Tree t ON o.ParentId = t.UserCode
    )
    SELECT t.UserCode AS USERCODE, u.Name AS USERNAME, t.ParentCode AS PARENTCODE
    FROM Tree t INNER JOIN UserMaster u ON u.Id = t.UserCode
