-- The codes of the user and of every user below it, one column (UserCode), for INSERT ... EXEC into a temp table.
CREATE PROCEDURE prGetUserChildrenOnly
    @UserId varchar(15)
AS
BEGIN
    SELECT UserCode FROM fnGetUserChildren(@UserId)
END
