-- The distributors' items not yet linked to a company item (ItemLink without TargetId) for the Item Link screen
-- (New), at the user's distributors (fnGetDistributorOfUser; @distributorid '': all of them). @AreaCode: the area
-- tree's condition on AreaParentList (' AreaParentId like (...) or ...'), '' for all; @distAreaFilter: the screen's
-- ' and pdistributor.<column> = ...' condition; @HasSale 1: only items the distributor has sold; @ItemCode: codes
-- containing it; @distItemId: that item link (ItemLink's ID) alone. @FilterDivision names no column of an unlinked
-- item and is not needed here. The grid reads contactperson (the distributor), Code and Name.
CREATE PROCEDURE prItemUnlinked
    @UserId varchar(15),
    @distributorid varchar(15),
    @AreaCode nvarchar(4000),
    @HasSale bit,
    @ItemCode varchar(50),
    @distItemId varchar(15),
    @distAreaFilter varchar(4000),
    @FilterDivision varchar(15)
AS
BEGIN
    DECLARE @Sql nvarchar(4000)
    SET @Sql = N'SELECT l.ID, pdistributor.Distributor AS contactperson, l.Code, l.Name, '''' AS Item
    FROM ItemLink l
    INNER JOIN PDistributor pdistributor ON pdistributor.DistributorId = l.DistributorId
    WHERE ISNULL(l.TargetId, '''') = ''''
      AND l.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@distributorid = '''' OR l.DistributorId = @distributorid)
      AND (@HasSale = 0 OR EXISTS (SELECT 1 FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.ItemCode = l.Code))
      AND (ISNULL(@ItemCode, '''') = '''' OR l.Code LIKE ''%'' + @ItemCode + ''%'')
      AND (ISNULL(@distItemId, '''') = '''' OR CONVERT(varchar(15), l.ID) = @distItemId) '
        + ISNULL(@distAreaFilter, '')
    IF ISNULL(@AreaCode, '') <> ''
        SET @Sql = @Sql + N' AND pdistributor.AreaId IN (SELECT AreaId FROM AreaParentList WHERE ' + @AreaCode + N')'
    SET @Sql = @Sql + N' ORDER BY pdistributor.Distributor, l.Name'
    EXEC sp_executesql @Sql, N'@UserId varchar(15), @distributorid varchar(15), @HasSale bit, @ItemCode varchar(50), @distItemId varchar(15)',
        @UserId, @distributorid, @HasSale, @ItemCode, @distItemId
END
