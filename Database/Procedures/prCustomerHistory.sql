-- Customer history: a customer's (@CustomerId 'P' + id), firm's ('F' + GroupFirmId) or group's ('G' +
-- CustomerGroupId; firm and group: their customers under the login, CustomerDivisionSalesman.ParentIdList)
-- sales quantities in each of the last twelve months up to this one, and their total, item by item under
-- each brand: a brand's first row is its name + 'ZZZZ', its items follow with an empty Brand, and its last
-- row is its name + ' TOTAL' (the screen shows the brand's totals in its first row); then the totals of each
-- item type ('TOTAL ' + ItemTypeAlias). @Division: the items of that division ('' or '0': all).
-- @ItemFetch '0' all active items, '1' the items sold to them; @ItemSequence '0' by item name, '1' by the
-- items' size sequence. Sequence, the last column, is the rows' order.
CREATE PROCEDURE prCustomerHistory
    @CustomerId varchar(50),
    @LoginId varchar(15),
    @Division varchar(15),
    @ItemFetch varchar(5) = '0',
    @ItemSequence varchar(5) = '0'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Kind varchar(1) = LEFT(@CustomerId, 1), @Id varchar(50) = SUBSTRING(@CustomerId, 2, 50)
    DECLARE @From datetime = DATEADD(month, -11, DATEADD(day, 1 - DAY(GETDATE()), CONVERT(date, GETDATE())))
    SELECT c.CustomerId INTO #Customers FROM PCustomer c
    WHERE (@Kind = 'P' AND c.CustomerId = @Id)
       OR (@Kind IN ('F', 'G') AND (CASE WHEN @Kind = 'F' THEN c.GroupFirmId ELSE c.CustomerGroupId END) = @Id
           AND c.CustomerId IN (SELECT s.CustomerId FROM CustomerDivisionSalesman s WHERE s.ParentIdList LIKE '%' + @LoginId + '%'))
    SELECT s.ItemId, DATEDIFF(month, @From, s.VoucherDate) AS M, SUM(s.SaleQuantity) AS Qty INTO #Sold
    FROM Sales s WHERE s.CustomerId IN (SELECT CustomerId FROM #Customers) AND s.VoucherDate >= @From
    GROUP BY s.ItemId, DATEDIFF(month, @From, s.VoucherDate)
    SELECT i.ItemId, ISNULL(i.Brand, '') AS Brand, i.Item, ISNULL(i.ItemTypeAlias, '') AS ItemType,
           CASE WHEN @ItemSequence = '1' THEN RIGHT('0000000000' + CONVERT(varchar(10), ISNULL(i.SizeSequence, 0)), 10) ELSE '' END + i.Item AS ItemOrder
    INTO #Items FROM PItem i
    WHERE (ISNULL(@Division, '') IN ('', '0') OR i.DivisionId = @Division)
      AND ((@ItemFetch = '1' AND i.ItemId IN (SELECT ItemId FROM #Sold)) OR (@ItemFetch <> '1' AND (i.IsActive = 1 OR i.ItemId IN (SELECT ItemId FROM #Sold))))
    DECLARE @Columns varchar(max) = '', @M int = 0
    WHILE @M < 12
    BEGIN
        SET @Columns = @Columns + 'SUM(CASE WHEN s.M = ' + CONVERT(varchar(2), @M) + ' THEN s.Qty ELSE 0 END) AS [' + LEFT(DATENAME(month, DATEADD(month, @M, @From)), 3) + '-' + DATENAME(year, DATEADD(month, @M, @From)) + '], '
        SET @M = @M + 1
    END
    EXEC('SELECT Brand, Item, ' + @Columns + 'SUM(ISNULL(s.Qty, 0)) AS Total, Sequence FROM ('
        + ' SELECT i.ItemId, CASE WHEN r.Row = 0 THEN i.Brand + ''ZZZZ'' WHEN r.Row = 2 THEN i.Brand + '' TOTAL'' ELSE '''' END AS Brand,'
        + '  CASE WHEN r.Row = 1 THEN i.Item ELSE '''' END AS Item, ''1'' + i.Brand + CONVERT(varchar(1), r.Row) + CASE WHEN r.Row = 1 THEN i.ItemOrder ELSE '''' END AS Sequence'
        + '  FROM #Items i, (SELECT 0 AS Row UNION ALL SELECT 1 UNION ALL SELECT 2) r'
        + ' UNION ALL SELECT i.ItemId, '''', ''TOTAL '' + i.ItemType, ''2'' + i.ItemType FROM #Items i) t'
        + ' LEFT JOIN #Sold s ON s.ItemId = t.ItemId'
        + ' GROUP BY Brand, Item, Sequence ORDER BY Sequence')
END
