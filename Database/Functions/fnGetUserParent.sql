-- The user and every user above it in OrganizationTree (UserId under ParentId), the user first.
CREATE FUNCTION fnGetUserParent (@UserId varchar(15))
RETURNS TABLE
AS
RETURN
    WITH Parents (UserCode) AS (
        SELECT CAST(@UserId AS varchar(15))
        UNION ALL
        SELECT o.ParentId FROM OrganizationTree o INNER JOIN Parents p ON o.UserId = p.UserCode WHERE o.ParentId IS NOT NULL AND o.ParentId <> ''
    )
    SELECT u.Id AS UserCode, u.Name AS UserName
    FROM UserMaster u
    WHERE u.Id IN (SELECT UserCode FROM Parents)
