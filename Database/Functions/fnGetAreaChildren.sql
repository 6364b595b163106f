-- The area and every area below it (AreaParentList: the areas whose parents' ids hold it).
CREATE FUNCTION fnGetAreaChildren (@AreaId varchar(15))
RETURNS TABLE
AS
RETURN
    SELECT AreaId AS AREACODE FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'
