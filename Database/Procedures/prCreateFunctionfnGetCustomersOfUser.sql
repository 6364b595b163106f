-- Called after a client is saved, to rebuild fnGetCustomersOfUser; that function here reads its tables at each call,
-- so there is nothing to rebuild.
CREATE PROCEDURE prCreateFunctionfnGetCustomersOfUser
AS
BEGIN
    RETURN
END
