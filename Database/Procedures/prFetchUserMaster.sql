-- 223's User Master: the users below the login @LoginId (fnGetUserChildren) of the 'Selsalix Users' types.
-- @Flag 1: its lists, the branches of those users (SubGroupMaster's BRANCH rows: Name, id) and their parents in
-- OrganizationTree (Name, ParentId). @Flag 0: the users found (NAME, with ' (CLOSED)' when inactive, Pin, Telephone,
-- Login, EmailId, Type, Id), by a part of the name, a parent, a branch and a type, each where given; type 0 only
-- for a login of type 0, as the page's own refresh query lists them.
CREATE PROCEDURE prFetchUserMaster
    @LoginId varchar(15),
    @Name varchar(100),
    @Parent varchar(15),
    @Branch varchar(15),
    @Type varchar(10),
    @Flag int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @LoginType int
    SELECT @LoginType = Type FROM UserMaster WHERE Id = @LoginId
    IF @Flag = 1
    BEGIN
        SELECT Name, Id AS id FROM SubGroupMaster
        WHERE GroupId = 'BRANCH' AND Id IN (SELECT BranchId FROM UserMaster WHERE Id IN (SELECT UserCode FROM fnGetUserChildren(@LoginId)))
        ORDER BY Name
        SELECT DISTINCT u.Name, o.ParentId FROM OrganizationTree o INNER JOIN UserMaster u ON u.Id = o.ParentId
        WHERE o.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
        ORDER BY u.Name
    END
    ELSE
        SELECT DISTINCT CASE WHEN IsActive = 1 THEN Name WHEN IsActive = 0 THEN Name + ' (CLOSED)' END AS NAME, Pin, Telephone, Login, EmailId, Type, Id
        FROM UserMaster
        WHERE Type IN (SELECT Id FROM UserType WHERE UserGroup = 'Selsalix Users' AND (Id <> 0 OR @LoginType = 0))
          AND Id IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
          AND (@Name = '' OR Name LIKE '%' + @Name + '%')
          AND (@Parent = '' OR Id IN (SELECT UserId FROM OrganizationTree WHERE ParentId = @Parent))
          AND (@Branch = '' OR BranchId = @Branch)
          AND (@Type = '' OR Type = @Type)
        ORDER BY NAME
END
