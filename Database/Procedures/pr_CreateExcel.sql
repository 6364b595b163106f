-- 164's CXls.CreateExcel (280's Export2Excel): a distributor's order sheet, one row an item linked to it
-- (DistributorItemLink): Code (the item's id, which the order import reads from column A), Quantity (left empty for
-- the order) and Item (its name, the last column, which the import takes with each row).
CREATE PROCEDURE pr_CreateExcel
    @DistributorId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT i.Id AS Code, '' AS Quantity, i.Name AS Item
    FROM DistributorItemLink l
    INNER JOIN ItemMaster i ON i.Id = l.ItemId
    WHERE l.DistributorId = @DistributorId
    ORDER BY i.Name
END
