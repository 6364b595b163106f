-- The customers allocated (CustomerDivisionSalesman) to the user or to any user below it, with their divisions.
CREATE FUNCTION fnGetCustomersOfUser (@LoginId varchar(15))
RETURNS TABLE
AS
RETURN
    SELECT c.CustomerId, c.DivisionId
    FROM CustomerDivisionSalesman c
    WHERE c.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
