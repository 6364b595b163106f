-- The dealer and division pairs allocated to the user or to the users below it.
CREATE PROCEDURE prGetUserWiseDistributorDivision
    @userId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT d.DistributorId, d.DivisionId
    FROM DistributorDivisionSalesman d
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@userId))
END
