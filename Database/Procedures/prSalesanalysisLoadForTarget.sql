-- The lookups of TargetDetails' filters (and 284's OrderFullfilment), in the order they read them: the customers' groups;
-- the users; the customers; the user's distributors; the firms; the areas; cities, districts, countries, states; sub
-- zones and zones; the customers' and the distributors' areas; the distributors' groups; the units; the distributors'
-- and the customers' branches; the surgeons; the routes; the distributors' ERP codes (all, and those of active
-- distributors); the years, months and days; then the items' groups (with, when a fourth argument names an item
-- classification, the user's divisions after them), the items, the managers, the product tree, the active
-- distributors, the divisions, the items' aliases and the distributors' types. Each gives Id and Name.
CREATE PROCEDURE prSalesanalysisLoadForTarget
    @LoginId varchar(15),
    @UserAreaId varchar(15),
    @Division varchar(15),
    @ItemClassificationCriteria varchar(1000)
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
    SELECT DISTINCT DistributorGroupId AS Id, DistributorGroup AS Name FROM PDistributor WHERE DistributorGroupId IS NOT NULL ORDER BY DistributorGroup
    SELECT Id, UOMDescription AS Name FROM UOMMaster ORDER BY UOMDescription
    SELECT DISTINCT BranchId AS Id, Branch AS Name FROM PDistributor WHERE BranchId IS NOT NULL ORDER BY Branch
    SELECT DISTINCT BranchId AS Id, Branch AS Name FROM PCustomer WHERE BranchId IS NOT NULL ORDER BY Branch
    SELECT Id, SurgeonName AS Name FROM SurgeonMaster ORDER BY SurgeonName
    SELECT Id, Name FROM RouteMaster ORDER BY Name
    SELECT ERPCode AS Id, ERPCode AS Name FROM PDistributor WHERE ISNULL(ERPCode, '') <> '' ORDER BY ERPCode
    SELECT ERPCode AS Id, ERPCode AS Name FROM PDistributor WHERE ISNULL(ERPCode, '') <> '' AND IsActive = 1 ORDER BY ERPCode
    SELECT DISTINCT Year AS Id, Year AS Name FROM PDate ORDER BY Year
    SELECT DISTINCT Month AS Id, FullMonthName AS Name FROM PDate ORDER BY Month
    SELECT DISTINCT Day(Date) AS Id, Day(Date) AS Name FROM PDate ORDER BY Id

    SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
    WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'ITEM') ORDER BY s.GroupId, s.Name
    IF ISNULL(@ItemClassificationCriteria, '') <> ''
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s WHERE s.GroupId = 'DIVISION' ORDER BY s.Name

    SELECT ItemId AS Id, Item AS Name FROM PItem WHERE ISNULL(@Division, '') = '' OR DivisionId = @Division ORDER BY Item
    SELECT Id, Name FROM UserMaster WHERE Id IN (SELECT ParentId FROM OrganizationTree) ORDER BY Name
    SELECT LevelId AS Id, LevelName AS Name FROM ProductLevelSequence ORDER BY SeqNo
    SELECT DistributorId AS Id, Distributor AS Name FROM PDistributor WHERE IsActive = 1 ORDER BY Distributor
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'DIVISION' ORDER BY Name
    SELECT ItemAlias AS Id, ItemAlias AS Name FROM PItem WHERE ISNULL(ItemAlias, '') <> '' ORDER BY ItemAlias
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'DISTRIBUTORTYPE' ORDER BY Name
END
