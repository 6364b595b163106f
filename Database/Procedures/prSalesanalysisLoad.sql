-- The lookups of the sales analysis screens (189's SalesDumpAnalysis, 136's ReportCriterias, 302's ReportTransaction,
-- 188's SalesAnalysisMetro, 046's ReportCriterias_Trans), in the order they read them: the customers' groups;
-- the users (Type); the customers; the user's distributors; the firms; the areas; cities, districts, countries, states;
-- sub zones and zones; the customers' and the distributors' areas; distributor groups, UOM, distributor branches,
-- customer branches, surgeons, routes, the user's distributors' ERP codes, all ERP codes, years, months, days; the
-- items' groups (with the divisions among them when no division is chosen, or after them, the chosen one alone); the
-- items; the managers (users with users under them); the product tree's levels; valid distributors, divisions, item
-- aliases. Each gives Id and Name (and GroupId where the screen filters by group).
-- 240's SalesAnalysis passes four more (sales for, include validation, @Criteria, ''): with a @Criteria (a filter of
-- ReportControlMaster) it reads one list, that filter's values (Id, Name): items, distributors of the user, customers,
-- or the SubGroupMaster group of that id.
CREATE PROCEDURE prSalesanalysisLoad
    @LoginId varchar(15),
    @UserAreaId varchar(15),
    @Division varchar(15),
    @SalesFor varchar(10) = '',
    @IncludeDateValidation bit = 0,
    @Criteria varchar(50) = '',
    @Reserved varchar(50) = ''
AS
BEGIN
    IF ISNULL(@Criteria, '') <> ''
    BEGIN
        IF @Criteria = 'ITEM'
            SELECT ItemId AS Id, Item AS Name FROM PItem WHERE ISNULL(@Division, '') = '' OR DivisionId = @Division ORDER BY Item
        ELSE IF @Criteria = 'DISTRIBUTOR'
            SELECT DistributorId AS Id, Distributor AS Name FROM PDistributor
            WHERE DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId)) ORDER BY Distributor
        ELSE IF @Criteria = 'PARTY'
            SELECT CustomerId AS Id, Party AS Name FROM PCustomer ORDER BY Party
        ELSE
            SELECT Id, Name FROM SubGroupMaster WHERE GroupId = @Criteria ORDER BY Name
        RETURN
    END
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
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'DISTRIBUTORGROUP' ORDER BY Name
    SELECT Id, UOMDescription AS Name FROM UOMMaster ORDER BY UOMDescription
    SELECT DISTINCT BranchId AS Id, Branch AS Name FROM PDistributor WHERE BranchId IS NOT NULL ORDER BY Branch
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'BRANCH' ORDER BY Name
    SELECT Id, SurgeonName AS Name FROM SurgeonMaster ORDER BY SurgeonName
    SELECT Id, Name FROM RouteMaster ORDER BY Name
    SELECT DistributorId AS Id, ERPCode AS Name FROM PDistributor
    WHERE DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId)) AND ERPCode IS NOT NULL ORDER BY ERPCode
    SELECT DistributorId AS Id, ERPCode AS Name FROM PDistributor WHERE ERPCode IS NOT NULL ORDER BY ERPCode
    SELECT DISTINCT Year AS Id, Year AS Name FROM PDate ORDER BY Year
    SELECT DISTINCT Month AS Id, FullMonthName AS Name FROM PDate ORDER BY Month
    SELECT DISTINCT DAY(Date) AS Id, DAY(Date) AS Name FROM PDate ORDER BY DAY(Date)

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
    SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
    WHERE s.GroupId IN (SELECT UPPER(LevelName) FROM ProductLevelSequence WHERE LevelName <> 'ITEM') ORDER BY s.GroupId, s.Name
    SELECT DistributorId AS Id, Distributor AS Name FROM PDistributor ORDER BY Distributor
    SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'DIVISION' ORDER BY Name
    SELECT ItemId AS Id, ItemAlias AS Name FROM PItem WHERE ItemAlias IS NOT NULL ORDER BY ItemAlias
END
