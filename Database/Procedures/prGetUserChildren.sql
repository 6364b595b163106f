-- The user and every user below it in OrganizationTree, at any depth, with its parent: the pages insert them into a
-- temp table of eight columns (Usercode, UserName, ShortName, ParentCode, ParentName, ParentShortName, Branch, UserType).
CREATE PROCEDURE prGetUserChildren
    @UserId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.UserCode, c.UserName, c.UserName AS ShortName, o.ParentId AS ParentCode, p.Name AS ParentName,
           p.Name AS ParentShortName, c.Branch, CAST(u.Type AS varchar(10)) AS UserType
    FROM fnGetUserChildren(@UserId) c
    INNER JOIN UserMaster u ON u.Id = c.UserCode
    LEFT JOIN OrganizationTree o ON o.UserId = c.UserCode
    LEFT JOIN UserMaster p ON p.Id = o.ParentId
END
