-- The lookups of the sales analysis screens (SalesAnalysisMetro, ReportCriterias_Trans), in the order they read them: the customers' groups;
-- the users (Type); the customers; the user's distributors; the firms; the areas; cities, districts, countries, states;
-- sub zones and zones; the customers' and the distributors' areas; the items' groups (with the divisions among them
-- when no division is chosen, or after them, the chosen one alone); the items; the managers (users with users under
-- them). Each gives Id and Name (and GroupId where the screen filters by group).
CREATE PROCEDURE prSalesanalysisLoad
    @LoginId varchar(15),
    @UserAreaId varchar(15),
    @Division varchar(15)
AS
BEGIN
    SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
    WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'CUSTOMER') ORDER BY s.GroupId, s.Name
    SELECT Id, Name, Type FROM UserMaster ORDER BY Name
    SELECT CustomerId AS Id, Party AS Name FROM PCustomer ORDER BY Party
    SELECT DistributorId AS Id, Distributor AS Name FROM PDistributor
    WHERE DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId)) ORDER BY Distributor
    SELECT Id, Name FROM GroupFirmMaster ORDER BY Name
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'AREA' ORDER BY Name
    SELECT Id, Name FROM City ORDER BY Name
    SELECT Id, Name FROM District ORDER BY Name
    SELECT Id, Name FROM Country ORDER BY Name
    SELECT Id, Name FROM State ORDER BY Name
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'SUBZONE' ORDER BY Name
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'ZONE' ORDER BY Name
    SELECT DISTINCT AreaId AS Id, Area AS Name FROM PCustomer WHERE AreaId IS NOT NULL ORDER BY Area
    SELECT DISTINCT AreaId AS Id, Area AS Name FROM PDistributor WHERE AreaId IS NOT NULL ORDER BY Area

    IF ISNULL(@Division, '') = ''
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
        WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'ITEM') ORDER BY s.GroupId, s.Name
    ELSE
    BEGIN
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
        WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'ITEM') AND s.GroupId <> 'DIVISION'
        ORDER BY s.GroupId, s.Name
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s WHERE s.GroupId = 'DIVISION' AND s.Id = @Division
    END

    SELECT ItemId AS Id, Item AS Name FROM PItem WHERE ISNULL(@Division, '') = '' OR DivisionId = @Division ORDER BY Item
    SELECT Id, Name FROM UserMaster WHERE Id IN (SELECT ParentId FROM OrganizationTree) ORDER BY Name
END
