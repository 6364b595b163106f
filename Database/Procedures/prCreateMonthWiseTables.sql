-- Creates this month's copy of a table, named <table>_yyyymm, with the same columns (identity kept).
CREATE PROCEDURE prCreateMonthWiseTables
    @TableName varchar(100)
AS
BEGIN
    DECLARE @Name varchar(200)
    SET @Name = @TableName + '_' + CONVERT(varchar(6), GETDATE(), 112)
    IF OBJECT_ID(@Name) IS NULL
        EXEC ('SELECT * INTO ' + @Name + ' FROM ' + @TableName + ' WHERE 1 = 0')
END
