-- Inventory per state by code (321's JALTELIOInventoryStateCode), written from its page: one row an item (its ERP code
-- and name) and a column a state (PDistributor.State), named '<state>_INVENTORY' as the page's export groups its
-- columns by the text before the underscore: the stock as on @Date (purchases less sales, free quantities included)
-- of the distributor @DistributorId ('' for every distributor of the user's areas) and the items of the division
-- @DivisionId ('' for all). @ItemClassificationId (the session's division choice, '' after log in) is accepted as the
-- page passes it.
CREATE PROCEDURE prJALTELIOInventoryStateCode
    @UserId varchar(15),
    @ItemClassificationId varchar(100),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @Date varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime
    SET @To = DATEADD(day, 1, CONVERT(datetime, @Date))

    SELECT ISNULL(p.State, '') AS State, ISNULL(i.ERPCode, '') AS Code, i.ItemId, i.Item, SUM(m.Purchased - m.Sold) AS Stock
    INTO #IscStock
    FROM (SELECT DistributorId, ItemId, VoucherDate AS MoveDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    INNER JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.MoveDate < @To
      AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
      AND ((@DistributorId <> '' AND p.DistributorId = @DistributorId)
           OR (@DistributorId = '' AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u
                                                    WHERE u.UserId = @UserId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')))
    GROUP BY p.State, i.ERPCode, i.ItemId, i.Item

    DECLARE @Columns nvarchar(max) = '', @State varchar(100)
    DECLARE States CURSOR FOR SELECT DISTINCT State FROM #IscStock ORDER BY State
    OPEN States
    FETCH NEXT FROM States INTO @State
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @Columns = @Columns + ', CAST(SUM(CASE WHEN s.State = ''' + REPLACE(@State, '''', '''''') + ''' THEN s.Stock ELSE 0 END) AS numeric(18, 2)) AS '
                     + QUOTENAME(REPLACE(@State, '_', ' ') + '_INVENTORY')
        FETCH NEXT FROM States INTO @State
    END
    CLOSE States
    DEALLOCATE States

    DECLARE @Sql nvarchar(max) = 'SELECT s.Code AS CODE, s.Item AS ITEM' + @Columns + ' FROM #IscStock s GROUP BY s.Code, s.ItemId, s.Item ORDER BY s.Code, s.Item'
    EXEC sp_executesql @Sql

    DROP TABLE #IscStock
END
