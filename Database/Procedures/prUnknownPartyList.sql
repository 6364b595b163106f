-- The unknown parties of a distributor (@DistributorId), or of every distributor of the branch @BranchId when no
-- distributor is given: its links whose target is its unknown customer, with each division's sales of the party (one
-- column a division of PItem, as template 1's DivisionWiseSales counts them), and the two columns the user fills in for
-- the new customer (CustomerName, Infra). 126's UnknownPartyListExcel exports them.
-- 136's Unknown Party List (BoxSaleSummary.aspx) passes the distributor alone: its parties (CustomerLink rows) not yet
-- linked to a company customer (no TargetId), with their bills and the quantity the distributor sold them.
CREATE PROCEDURE prUnknownPartyList
    @DistributorId varchar(15),
    @BranchId varchar(15) = NULL
AS
BEGIN
    IF @BranchId IS NULL
    BEGIN
        SELECT l.Code AS [Party Code], l.Name AS [Party Name], l.Address, l.LicenceType AS [Licence Type], l.LicenceNo AS [Licence No],
            (SELECT COUNT(DISTINCT s.VoucherNumber) FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.CustomerCode = l.Code) AS Bills,
            (SELECT ISNULL(SUM(s.SaleQuantity), 0) FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.CustomerCode = l.Code) AS [Sale Quantity]
        FROM CustomerLink l
        WHERE l.DistributorId = @DistributorId AND ISNULL(l.TargetId, '') = ''
        ORDER BY l.Name
        RETURN
    END
    SET NOCOUNT ON
    DECLARE @Division varchar(100), @Columns nvarchar(max), @Sql nvarchar(max)
    SET @Columns = ''
    DECLARE Divisions CURSOR FOR
        SELECT DISTINCT Division FROM PItem WHERE Division IS NOT NULL AND Division <> '' ORDER BY Division
    OPEN Divisions
    FETCH NEXT FROM Divisions INTO @Division
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Columns = @Columns + ', ISNULL((SELECT SUM(s.SaleQuantity) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId'
            + ' WHERE s.DistributorId = l.DistributorId AND s.CustomerCode = l.Code AND i.Division = N''' + REPLACE(@Division, '''', '''''') + '''), 0) AS '
            + QUOTENAME(@Division)
        FETCH NEXT FROM Divisions INTO @Division
    END
    CLOSE Divisions
    DEALLOCATE Divisions

    SET @Sql = N'SELECT l.Id AS CustomerLinkId, l.DistributorId, d.Distributor, l.Code AS CustomerCode, l.Name AS PartyName, l.Address, l.TargetId AS CustomerId'
        + @Columns + N', '''' AS CustomerName, '''' AS Infra'
        + N' FROM CustomerLink l INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId'
        + N' WHERE l.TargetId = d.UnkCustomerId'
        + N' AND ((ISNULL(@DistributorId, '''') <> '''' AND l.DistributorId = @DistributorId) OR (ISNULL(@DistributorId, '''') = '''' AND d.BranchId = @BranchId))'
        + N' ORDER BY d.Distributor, l.Code'
    EXEC sp_executesql @Sql, N'@DistributorId varchar(15), @BranchId varchar(15)', @DistributorId = @DistributorId, @BranchId = @BranchId
END
