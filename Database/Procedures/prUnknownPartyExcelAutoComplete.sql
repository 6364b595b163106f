-- A drop-down column of 126's UnknownPartyListExcel workbook: the choices that @Query gives (name, id), which the page
-- writes to the Data sheet (ids in column @Id, names in @Name, from row 3), and the formulas of Excel's searchable
-- drop-down: the search column @Target numbers the names that hold what was last typed (@Id row 2 holds
-- CELL("contents")), the list column (the one after @Name, the drop-down's source) lists them in that order, and the
-- party sheet's id column finds the id of the name chosen in its drop-down column @Column (@ColumnName).
CREATE PROCEDURE prUnknownPartyExcelAutoComplete
    @Query nvarchar(max),
    @Target varchar(3),
    @Id varchar(3),
    @Name varchar(3),
    @Column varchar(3),
    @ColumnName varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    CREATE TABLE #Choices (Seq int IDENTITY(1,1), Name nvarchar(200), Id varchar(50))
    INSERT INTO #Choices (Name, Id) EXEC (@Query)
    DECLARE @Last varchar(10)
    SELECT @Last = CAST(COUNT(*) + 2 AS varchar(10)) FROM #Choices

    SELECT Name, Id FROM #Choices ORDER BY Seq
    SELECT '=IF(ISNUMBER(SEARCH($' + @Id + '$2,' + @Name + '3)),MAX($' + @Target + '$2:' + @Target + '2)+1,0)' AS Formula
    SELECT '=IFERROR(INDEX($' + @Name + '$3:$' + @Name + '$' + @Last + ',MATCH(ROW()-2,$' + @Target + '$3:$' + @Target + '$' + @Last + ',0)),"")' AS Formula
    SELECT '=IFERROR(INDEX(Data!$' + @Id + '$3:$' + @Id + '$' + @Last + ',MATCH(' + @Column + '2,Data!$' + @Name + '$3:$' + @Name + '$' + @Last + ',0)),"")' AS Formula
END
