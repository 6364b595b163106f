-- The distributors allocated (DistributorDivisionSalesman) to the user or to any user below it.
CREATE FUNCTION fnGetDistributorOfUser (@UserId varchar(15))
RETURNS TABLE
AS
RETURN
    SELECT DISTINCT d.DistributorId
    FROM DistributorDivisionSalesman d
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
