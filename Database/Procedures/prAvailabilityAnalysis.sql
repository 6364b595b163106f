-- Availability analysis (272's AvailabilityAnalysis): of the outlets that bought from @UserId's distributors
-- (fnGetDistributorOfUser), how many bought the items that the condition stored under @WhereId in
-- STOREDPROCEDUREWHERECLAUSE keeps ("WHERE PITEM.MAJORID IN("…") AND PCUSTOMER.CUSTOMERCLASSID IN("…")"; its double
-- quotes are strings' quotes; tables Sales, PCustomer and PItem by name; none stored: every sale). @Row is a customer
-- or item group (GroupApplicability; its columns <Row>Id and <Row> of PCustomer or PItem), '' none: a row a value of
-- it (one row ALL when none), with OUTLETS (the outlets that bought anything, of that customer group for a customer
-- row), AVAILABLE (those whose purchases meet the condition, of that item group for an item row) and AVAILABILITY %
-- (AVAILABLE of OUTLETS, two decimals); a last row GRANDTOTAL counts them over all the rows.
CREATE PROCEDURE prAvailabilityAnalysis
    @UserId varchar(15),
    @Row varchar(100),
    @WhereId varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Where nvarchar(max), @Table varchar(20), @sql nvarchar(max), @Key nvarchar(300), @Name nvarchar(300)
    SELECT @Where = WhereClause FROM StoredProcedureWhereClause WHERE Id = @WhereId
    SET @Where = LTRIM(REPLACE(ISNULL(@Where, ''), '"', ''''))
    IF @Where = '' SET @Where = N'WHERE 1 = 1'
    ELSE IF UPPER(LEFT(@Where, 5)) <> 'WHERE' SET @Where = N'WHERE ' + @Where

    SET @Row = UPPER(LTRIM(RTRIM(ISNULL(@Row, ''))))
    SET @Table = ''
    IF @Row <> ''
        SELECT TOP 1 @Table = CASE WHEN Applicable = 'CUSTOMER' THEN 'PCUSTOMER' ELSE 'PITEM' END
        FROM GroupApplicability WHERE GroupId = @Row AND Applicable IN ('CUSTOMER', 'ITEM')
    SET @Key = CASE WHEN @Table = '' THEN N'''ALL''' ELSE @Table + N'.' + @Row + N'ID' END
    SET @Name = CASE WHEN @Table = '' THEN N'''ALL''' ELSE N'ISNULL(' + @Table + N'.' + @Row + N', '''')' END

    CREATE TABLE #Bought (CustomerId varchar(15), RowKey nvarchar(100), RowName nvarchar(200), Available int)
    SET @sql = N'INSERT INTO #Bought (CustomerId, RowKey, RowName, Available)
        SELECT DISTINCT Sales.CustomerId, ' + CASE WHEN @Table = 'PITEM' THEN N'''ALL'', ''ALL''' ELSE @Key + N', ' + @Name END + N', 0
        FROM Sales INNER JOIN PCustomer ON PCustomer.CustomerId = Sales.CustomerId INNER JOIN PItem ON PItem.ItemId = Sales.ItemId
        WHERE Sales.SaleQuantity > 0 AND Sales.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@U))'
    EXEC sp_executesql @sql, N'@U varchar(15)', @U = @UserId
    SET @sql = N'INSERT INTO #Bought (CustomerId, RowKey, RowName, Available)
        SELECT DISTINCT Sales.CustomerId, ' + @Key + N', ' + @Name + N', 1
        FROM Sales INNER JOIN PCustomer ON PCustomer.CustomerId = Sales.CustomerId INNER JOIN PItem ON PItem.ItemId = Sales.ItemId '
        + @Where + N' AND Sales.SaleQuantity > 0 AND Sales.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@U))'
    EXEC sp_executesql @sql, N'@U varchar(15)', @U = @UserId

    DECLARE @Outlets int = (SELECT COUNT(DISTINCT CustomerId) FROM #Bought WHERE Available = 0)
    SELECT r.RowName AS NAME,
        CASE WHEN @Table = 'PITEM' THEN @Outlets ELSE (SELECT COUNT(DISTINCT o.CustomerId) FROM #Bought o WHERE o.Available = 0 AND o.RowKey = r.RowKey) END AS OUTLETS,
        COUNT(DISTINCT r.CustomerId) AS AVAILABLE
    INTO #Rows
    FROM #Bought r
    WHERE r.Available = 1
    GROUP BY r.RowKey, r.RowName

    SELECT NAME, OUTLETS, AVAILABLE,
        CAST(CASE WHEN OUTLETS = 0 THEN 0 ELSE AVAILABLE * 100.0 / OUTLETS END AS decimal(18, 2)) AS [AVAILABILITY %]
    FROM (
        SELECT 0 AS Seq, NAME, OUTLETS, AVAILABLE FROM #Rows
        UNION ALL
        SELECT 1, 'GRANDTOTAL', @Outlets, (SELECT COUNT(DISTINCT CustomerId) FROM #Bought WHERE Available = 1)
    ) t
    ORDER BY Seq, NAME
END
