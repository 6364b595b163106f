-- The users (Id, Name) whose login or name begins with the prefix, among the user and the users below it.
CREATE PROCEDURE prJALTELIOGetUserFilters
    @Prefix varchar(100) = NULL,
    @UserType varchar(10) = NULL,
    @UserId varchar(15) = NULL,
    @UserAreaId varchar(15) = NULL
AS
BEGIN
    SELECT u.Id, u.Name + ' (' + u.Login + ')' AS Name
    FROM UserMaster u
    WHERE u.Id IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (u.Login LIKE ISNULL(@Prefix, '') + '%' OR u.Name LIKE ISNULL(@Prefix, '') + '%')
    ORDER BY u.Name
END
