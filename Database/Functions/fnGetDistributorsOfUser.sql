-- The distributors of the user: those allocated to it or to any user below it (fnGetDistributorOfUser's).
CREATE FUNCTION fnGetDistributorsOfUser (@UserId varchar(15))
RETURNS TABLE
AS
RETURN
    SELECT DistributorId FROM fnGetDistributorOfUser(@UserId)
