-- The sales analysis's filter values (ReportCriterias_Trans), one result a list, in the order the page reads them:
-- the customer classifications, the users (Type), the parties, the distributors, the firm names, the area levels
-- AREA, CITY, DISTRICT, COUNTRY, STATE, SUBZONE, ZONE, the customer areas, the distributor areas, every
-- classification (GroupId), the divisions of @Division when one is given, the items and the managers (Type 1).
CREATE PROCEDURE prSalesanalysisLoad
    @LoginId varchar(15),
    @UserAreaId varchar(15),
    @Division varchar(15)
AS
BEGIN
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
END
