-- The lists of Area New Salesman: the salesmen (UserMaster type 1) under the user to choose the new one from,
-- then, from the customers allocated to the user or to a user below it (fnGetCustomersOfUser), the customers,
-- their divisions (the chosen one alone when one is chosen), areas, branches, licence types, present salesmen,
-- octroi zones and customer classes, each as Id and Name.
CREATE PROCEDURE prNewSalesmanAreaLoad
    @LoginId varchar(15),
    @UserAreaID varchar(15),
    @SelDevision varchar(15)
AS
BEGIN
    SELECT s.CustomerId, s.DivisionId, s.UserId INTO #Rows
    FROM CustomerDivisionSalesman s
    WHERE s.UserId IN (SELECT UserCode FROM fnGetUserChildren(@LoginId))
      AND (ISNULL(@SelDevision, '') = '' OR s.DivisionId = @SelDevision)

    SELECT u.Id, u.Name FROM UserMaster u
    WHERE u.Type = 1 AND u.Id IN (SELECT UserCode FROM fnGetUserChildren(@LoginId)) ORDER BY u.Name

    SELECT DISTINCT c.CustomerId AS Id, c.Party AS Name FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM #Rows) ORDER BY c.Party

    SELECT DISTINCT r.DivisionId AS Id, ISNULL(g.Name, r.DivisionId) AS Name
    FROM #Rows r LEFT JOIN SubGroupMaster g ON g.GroupId = 'DIVISION' AND g.Id = r.DivisionId
    WHERE r.DivisionId IS NOT NULL ORDER BY Name

    SELECT DISTINCT c.AreaId AS Id, c.Area AS Name FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM #Rows) AND c.AreaId IS NOT NULL ORDER BY c.Area

    SELECT DISTINCT c.BranchId AS Id, c.Branch AS Name FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM #Rows) AND c.BranchId IS NOT NULL ORDER BY c.Branch

    SELECT DISTINCT c.LicenceTypeId AS Id, c.LICENCETYPE AS Name FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM #Rows) AND c.LicenceTypeId IS NOT NULL ORDER BY c.LICENCETYPE

    SELECT DISTINCT u.Id, u.Name FROM UserMaster u
    WHERE u.Id IN (SELECT UserId FROM #Rows) ORDER BY u.Name

    SELECT DISTINCT c.OctroiZoneId AS Id, c.OctroiZone AS Name FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM #Rows) AND c.OctroiZoneId IS NOT NULL ORDER BY c.OctroiZone

    SELECT DISTINCT c.CustomerClassId AS Id, c.CustomerClass AS Name FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM #Rows) AND c.CustomerClassId IS NOT NULL ORDER BY c.CustomerClass
END
