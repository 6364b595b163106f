-- Distributors in the areas of the user and the users below it, with their latest invoice and import dates.
CREATE PROCEDURE prDistributorStatus
    @UserId varchar(15) = NULL
AS
BEGIN
    SELECT v.Branch, v.Area, v.Id AS DistributorId, v.Alias AS Distributor, v.LastInvoiceDate, v.ImportDate
    FROM VW_DISTRIBUTORMASTER v
    WHERE @UserId IS NULL
       OR v.AreaId IN (SELECT AreaId FROM UserMaster WHERE Id IN (SELECT UserCode FROM fnGetUserChildren(@UserId)))
    ORDER BY v.Branch, v.Area, v.Id
END
