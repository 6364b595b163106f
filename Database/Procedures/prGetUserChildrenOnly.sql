-- The codes (UserCode) of the users below the user in OrganizationTree, at any depth, without the user itself:
-- the pages insert them into a temp table of one varchar(15) column.
CREATE PROCEDURE prGetUserChildrenOnly
    @UserId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT UserCode FROM fnGetUserChildren(@UserId) WHERE UserCode <> @UserId
END
