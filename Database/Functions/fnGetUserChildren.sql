-- The user and every user below it in OrganizationTree (UserId under ParentId).
CREATE FUNCTION fnGetUserChildren (@UserId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Children (UserCode) AS (
        SELECT CAST(@UserId AS varchar(15))
        UNION ALL
        SELECT o.UserId FROM OrganizationTree o INNER JOIN Children c ON o.ParentId = c.UserCode
    )
    SELECT u.Id AS UserCode, u.Name AS UserName, u.BranchId AS Branch
    FROM UserMaster u
    WHERE u.Id IN (SELECT UserCode FROM Children)
