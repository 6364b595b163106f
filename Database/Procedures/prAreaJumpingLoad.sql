-- The classification values a user filters customers and items by: customers' groups; items' groups (with
-- the divisions among them when no division is chosen, or after them, the chosen one alone); the items.
CREATE PROCEDURE prAreaJumpingLoad
    @LoginId varchar(15),
    @UserAreaId varchar(15),
    @Division varchar(15)
AS
BEGIN
    SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
    WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'CUSTOMER')
    ORDER BY s.GroupId, s.Name

    IF ISNULL(@Division, '') = ''
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
        WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'ITEM')
        ORDER BY s.GroupId, s.Name
    ELSE
    BEGIN
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s
        WHERE s.GroupId IN (SELECT GroupId FROM GroupApplicability WHERE Applicable = 'ITEM') AND s.GroupId <> 'DIVISION'
        ORDER BY s.GroupId, s.Name
        SELECT s.GroupId, s.Id, s.Name FROM SubGroupMaster s WHERE s.GroupId = 'DIVISION' AND s.Id = @Division
    END

    SELECT ItemId, Item FROM PItem WHERE ISNULL(@Division, '') = '' OR DivisionId = @Division ORDER BY Item
END
