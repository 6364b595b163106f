-- 164's CXls.CreatePlacementExcel (280's CreatePlacementExcel): a distillery's placement sheet. Columns StateCode,
-- Type, State, Distillery, Remarks, Code, then one column an item of the distillery (DistributorItemLink), named by
-- the item's id (the placement import reads the item codes from row 1). Two rows a state (SubGroupMaster 'STATE'):
-- the items' names, then the row the placement is entered in (the sheet's rows 3, 5, 7 ..., which the import reads):
-- the state's id and name, and Code the distillery's id. The two empty arguments are not used.
CREATE PROCEDURE pr_CreatePlacementExcel
    @DistilleryId varchar(15),
    @Criteria1 varchar(50) = '',
    @Criteria2 varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT i.Id, i.Name INTO #Items
    FROM DistributorItemLink l
    INNER JOIN ItemMaster i ON i.Id = l.ItemId
    WHERE l.DistilleryId = @DistilleryId

    DECLARE @Columns varchar(max) = '', @Id varchar(15) = ''
    WHILE EXISTS (SELECT 1 FROM #Items WHERE Id > @Id)
    BEGIN
        SET @Id = (SELECT MIN(Id) FROM #Items WHERE Id > @Id)
        SET @Columns = @Columns + ', CASE WHEN x.Kind = 1 THEN ''' + REPLACE((SELECT Name FROM #Items WHERE Id = @Id), '''', '''''')
            + ''' ELSE '''' END AS [' + @Id + ']'
    END

    DECLARE @Distillery varchar(15) = REPLACE(@DistilleryId, '''', '''''')
    DECLARE @Sql nvarchar(max) = 'SELECT x.StateCode, x.Type, x.State, x.Distillery, x.Remarks, x.Code' + @Columns
        + ' FROM (SELECT '''' AS StateCode, ''Items'' AS Type, s.Name AS State, '''' AS Distillery, '''' AS Remarks, '''' AS Code, 1 AS Kind FROM SubGroupMaster s WHERE s.GroupId = ''STATE'''
        + ' UNION ALL SELECT s.Id, ''Placement'', s.Name, (SELECT u.Name FROM DistilleryMaster m INNER JOIN UserMaster u ON u.Id = m.UserId WHERE m.Id = ''' + @Distillery + '''), '''', ''' + @Distillery + ''', 2 FROM SubGroupMaster s WHERE s.GroupId = ''STATE'') x'
        + ' ORDER BY x.State, x.Kind'
    EXEC sp_executesql @Sql
    DROP TABLE #Items
END
