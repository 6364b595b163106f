-- The customers allocated to the user or to any user below it, each once, without their divisions.
CREATE FUNCTION fnGetCustomersOnly (@LoginId varchar(15))
RETURNS TABLE
AS
RETURN
    SELECT DISTINCT CustomerId FROM fnGetCustomersOfUser(@LoginId)
