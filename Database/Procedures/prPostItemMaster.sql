-- Posts the item master into PItem, the flat item table the reports read: one row an item of ItemMaster not yet in
-- PItem, with its name and the groups that apply to items (GroupApplicability: DIVISION, MAJOR, MINOR), each from
-- the item's ItemDetails row of that group and its SubGroupMaster row. ImportItemMasterCSV empties PItem and calls it
-- after an import.
CREATE PROCEDURE prPostItemMaster
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PItem (ItemId, Item, DivisionId, Division, DivisionAlias, MajorId, Major, MinorId, Minor)
    SELECT i.Id, i.Name, dv.Id, dv.Name, dv.Alias, mj.Id, mj.Name, mn.Id, mn.Name
    FROM ItemMaster i
    LEFT JOIN ItemDetails ddv ON ddv.ItemId = i.Id AND ddv.GroupId = 'DIVISION'
    LEFT JOIN SubGroupMaster dv ON dv.Id = ddv.SubGroupId AND dv.GroupId = 'DIVISION'
    LEFT JOIN ItemDetails dmj ON dmj.ItemId = i.Id AND dmj.GroupId = 'MAJOR'
    LEFT JOIN SubGroupMaster mj ON mj.Id = dmj.SubGroupId AND mj.GroupId = 'MAJOR'
    LEFT JOIN ItemDetails dmn ON dmn.ItemId = i.Id AND dmn.GroupId = 'MINOR'
    LEFT JOIN SubGroupMaster mn ON mn.Id = dmn.SubGroupId AND mn.GroupId = 'MINOR'
    WHERE i.Id NOT IN (SELECT ItemId FROM PItem)
END
