-- The distributors' items linked to a company item (ItemLink with TargetId; PItem's Item) for the Item Link screen
-- (Linked), at the user's distributors (fnGetDistributorOfUser; @distributorid '': all of them). @itemid: only the
-- links to that company item; @AreaCode: the area tree's condition on AreaParentList, '' for all; @HasSale 1: only
-- items the distributor has sold; @ItemCode: codes containing it; @SelDivision: the user's item classification
-- condition on PItem (' and ...'), '' for none; @distAreaFilter: the screen's ' and pdistributor.<column> = ...'
-- condition; @FilterDivision: the company item's division, '' for all. The grid reads contactperson, Code and Name.
CREATE PROCEDURE prItemLinked
    @UserId varchar(15),
    @distributorid varchar(15),
    @itemid varchar(15),
    @AreaCode nvarchar(4000),
    @HasSale bit,
    @ItemCode varchar(50),
    @SelDivision varchar(4000),
    @distAreaFilter varchar(4000),
    @FilterDivision varchar(15)
AS
BEGIN
    DECLARE @Sql nvarchar(4000)
    SET @Sql = N'SELECT l.ID, pdistributor.Distributor AS contactperson, l.Code, l.Name, PItem.Item
    FROM ItemLink l
    INNER JOIN PDistributor pdistributor ON pdistributor.DistributorId = l.DistributorId
    INNER JOIN PItem ON PItem.ItemId = l.TargetId
    WHERE l.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@distributorid = '''' OR l.DistributorId = @distributorid)
      AND (ISNULL(@itemid, '''') = '''' OR l.TargetId = @itemid)
      AND (@HasSale = 0 OR EXISTS (SELECT 1 FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.ItemCode = l.Code))
      AND (ISNULL(@ItemCode, '''') = '''' OR l.Code LIKE ''%'' + @ItemCode + ''%'')
      AND (ISNULL(@FilterDivision, '''') = '''' OR PItem.DivisionId = @FilterDivision) '
        + ISNULL(@SelDivision, '') + ISNULL(@distAreaFilter, '')
    IF ISNULL(@AreaCode, '') <> ''
        SET @Sql = @Sql + N' AND pdistributor.AreaId IN (SELECT AreaId FROM AreaParentList WHERE ' + @AreaCode + N')'
    SET @Sql = @Sql + N' ORDER BY pdistributor.Distributor, l.Name'
    EXEC sp_executesql @Sql, N'@UserId varchar(15), @distributorid varchar(15), @itemid varchar(15), @HasSale bit, @ItemCode varchar(50), @FilterDivision varchar(15)',
        @UserId, @distributorid, @itemid, @HasSale, @ItemCode, @FilterDivision
END
