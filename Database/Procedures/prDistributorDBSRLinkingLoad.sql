-- Distributor DBSR Linking (DistributorDBSRLinking.aspx): what the chosen distributor's customers can be picked by,
-- seven lists of Id and Name: 0 the distributor's sales representatives (DBSR), 1 the parties they serve,
-- 2 the division (the session's, or all), 3 the parties' areas, 4 licence types, 5 octroi zones, 6 customer classes.
CREATE PROCEDURE prDistributorDBSRLinkingLoad
    @LoginId varchar(15),
    @DivisionId varchar(15),
    @DistributorId varchar(15)
AS
BEGIN
    SELECT CONVERT(varchar(15), r.Id) AS Id, u.Name AS Name
    FROM DistributorSalesRepresentativeMaster r INNER JOIN USERMASTER u ON u.Id = r.UserId
    WHERE r.DistributorId = @DistributorId AND r.IsActive = 1
    ORDER BY u.Name

    SELECT c.CustomerId AS Id, c.Party AS Name INTO #Party
    FROM PCustomer c
    WHERE c.CustomerId IN (SELECT m.CustomerId FROM DistributorSalesRepresentativeCustomerMapping m
        INNER JOIN DistributorSalesRepresentativeMaster r ON r.Id = m.DistributorSalesRepresentativeMasterId
        WHERE r.DistributorId = @DistributorId)

    SELECT Id, Name FROM #Party ORDER BY Name

    SELECT Id, Name FROM SUBGROUPMASTER WHERE GroupId = 'DIVISION' AND (ISNULL(@DivisionId, '') = '' OR Id = @DivisionId) ORDER BY Name

    SELECT DISTINCT c.AreaId AS Id, c.Area AS Name FROM PCustomer c WHERE c.CustomerId IN (SELECT Id FROM #Party) AND c.AreaId IS NOT NULL ORDER BY c.Area
    SELECT DISTINCT c.LicenceTypeId AS Id, c.LICENCETYPE AS Name FROM PCustomer c WHERE c.CustomerId IN (SELECT Id FROM #Party) AND c.LicenceTypeId IS NOT NULL ORDER BY c.LICENCETYPE
    SELECT DISTINCT c.OctroiZoneId AS Id, c.OctroiZone AS Name FROM PCustomer c WHERE c.CustomerId IN (SELECT Id FROM #Party) AND c.OctroiZoneId IS NOT NULL ORDER BY c.OctroiZone
    SELECT DISTINCT c.CustomerClassId AS Id, c.CustomerClass AS Name FROM PCustomer c WHERE c.CustomerId IN (SELECT Id FROM #Party) AND c.CustomerClassId IS NOT NULL ORDER BY c.CustomerClass
END
