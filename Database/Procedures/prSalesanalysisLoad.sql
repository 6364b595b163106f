<<<<<<< HEAD
-- The lookups of the sales analysis screen (SalesAnalysisMetro), in the order it reads them: the customers' groups;
-- the users (Type); the customers; the user's distributors; the firms; the areas; cities, districts, countries, states;
-- sub zones and zones; the customers' and the distributors' areas; the items' groups (with the divisions among them
-- when no division is chosen, or after them, the chosen one alone); the items; the managers (users with users under
-- them). Each gives Id and Name (and GroupId where the screen filters by group).
=======
-- The sales analysis's filter values (ReportCriterias_Trans), one result a list, in the order the page reads them:
-- the customer classifications, the users (Type), the parties, the distributors, the firm names, the area levels
-- AREA, CITY, DISTRICT, COUNTRY, STATE, SUBZONE, ZONE, the customer areas, the distributor areas, every
-- classification (GroupId), the divisions of @Division when one is given, the items and the managers (Type 1).
>>>>>>> p046d
CREATE PROCEDURE prSalesanalysisLoad
    @LoginId varchar(15),
    @UserAreaId varchar(15),
    @Division varchar(15)
AS
BEGIN
<<<<<<< HEAD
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
=======
    SELECT Id, Name, GroupId FROM SubGroupMaster WHERE GroupId IN ('CUSTOMERCLASS', 'CUSTOMERCLASS2', 'CUSTOMERGROUP', 'LICENCETYPE', 'OCTROIZONE', 'BRANCH')
    SELECT Id, Name, Type FROM UserMaster
    SELECT CustomerId Id, Party Name FROM PCustomer
    SELECT DistributorId Id, Distributor Name FROM PDistributor
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'FIRMNAME'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'AREA'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'CITY'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'DISTRICT'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'COUNTRY'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'STATE'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'SUBZONE'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'ZONE'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'CUSTAREA'
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'DISTAREA'
    SELECT Id, Name, GroupId FROM SubGroupMaster
    IF @Division <> ''
        SELECT Id, Name, GroupId FROM SubGroupMaster WHERE Id IN (SELECT DivisionId FROM PItem WHERE DivisionId = @Division)
    SELECT ItemId Id, Item Name FROM PItem
    SELECT Id, Name FROM UserMaster WHERE Type = 1
>>>>>>> p046d
END
