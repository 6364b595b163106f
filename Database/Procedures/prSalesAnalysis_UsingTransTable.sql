-- Sales analysis on the transaction tables (046's ReportCriterias_Trans), with prSalesAnalysis's parameters. The page
-- stores its condition under @WhereId in the transaction tables' names: DAILYSALES.Date (the day of a sale),
-- DISTRIBUTORITEM (its DistributorId, ItemId and the item's ItemTypeId) and DISTRIBUTORITEMCUSTOMER.CustomerId. These
-- are Sales' own columns (the item type PItem's), so the stored condition is put in those names and the work is
-- prSalesAnalysis's.
CREATE PROCEDURE prSalesAnalysis_UsingTransTable
    @RowGroup varchar(max),
    @ColGroup varchar(max),
    @WhereId varchar(50),
    @OrderClause varchar(10),
    @HavingClause varchar(max),
    @DataClause varchar(50),
    @UserId varchar(15),
    @InvTP varchar(10) = '0',
    @TopClause varchar(10) = '',
    @SubTotal varchar(max) = '',
    @OrderBy varchar(max) = '',
    @QtyValueRate varchar(15) = '0'
AS
BEGIN
    SET NOCOUNT ON
    UPDATE StoredProcedureWhereClause SET WhereClause = REPLACE(REPLACE(REPLACE(REPLACE(WhereClause,
        'DAILYSALES.Date', 'Sales.VoucherDate'), 'DISTRIBUTORITEMCUSTOMER.', 'Sales.'), 'DISTRIBUTORITEM.ItemTypeId', 'PItem.ItemTypeId'),
        'DISTRIBUTORITEM.', 'Sales.')
    WHERE Id = @WhereId
    EXEC prSalesAnalysis @RowGroup, @ColGroup, @WhereId, @OrderClause, @HavingClause, @DataClause, @UserId, @InvTP, @TopClause,
        @SubTotal, @OrderBy, @QtyValueRate
END
