-- WOD (width of distribution) analysis, 320's WODAnalysis: the outlets (customers) that bought, counted once each, of
-- @UserId's distributors, in the rows and columns, condition, ordering, sub totals and grand total of prSalesAnalysis
-- (see there), which computes it with @CountOutlets: the distinct customers whose measure (@DataClause: SALE the sale
-- quantity, FREE the free quantity, else both) is above 0 in place of the summed quantity. A sub total and the grand
-- total count an outlet once however many rows it buys in; @HavingClause is a condition on a row's TOTAL ('>0').
CREATE PROCEDURE prWODAnalysis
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
    @QtyValueRate varchar(15) = '0',
    @ExecutiveId nvarchar(max) = '',
    @Transfer varchar(5) = '',
    @Active varchar(5) = '',
    @AdditionalDetails bit = 0,
    @IncludeDateValidation bit = 0,
    @IncludePromotion bit = 0,
    @SalesDataFor varchar(10) = ''
AS
BEGIN
    SET NOCOUNT ON
    EXEC prSalesAnalysis @RowGroup = @RowGroup, @ColGroup = @ColGroup, @WhereId = @WhereId, @OrderClause = @OrderClause,
        @HavingClause = @HavingClause, @DataClause = @DataClause, @UserId = @UserId, @InvTP = @InvTP, @TopClause = @TopClause,
        @SubTotal = @SubTotal, @OrderBy = @OrderBy, @QtyValueRate = @QtyValueRate, @ExecutiveId = @ExecutiveId,
        @Transfer = @Transfer, @Active = @Active, @AdditionalDetails = @AdditionalDetails,
        @IncludeDateValidation = @IncludeDateValidation, @IncludePromotion = @IncludePromotion, @SalesDataFor = @SalesDataFor,
        @CountOutlets = 1
END
