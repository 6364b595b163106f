-- LS Reports' Retailing Report (134's LSReports): the dealers' sales to their customers between two dates, as the
-- portal's retailing (prJALTELIOTransactionBankRetailing, with the same filters): one row a dealer, then the grand
-- total row (Dealer Name 'ZZZZZ:GRANDTOTAL'), which the page shows and exports. @SaleDistDiv (the user's dealer/division
-- pairs) is not read: the dealers are those allocated to the user or the users below it, as there.
CREATE PROCEDURE prJALTELIOTransactionBankRetailingOfLS
    @UserId varchar(15),
    @FromDate varchar(30) = NULL,
    @ToDate varchar(30) = NULL,
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @SaleDistDiv varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL,
    @CustomerCode varchar(50) = NULL,
    @IncludeTransfer bit = 0,
    @customersegmentid varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    EXEC prJALTELIOTransactionBankRetailing @UserId = @UserId, @FromDate = @FromDate, @ToDate = @ToDate, @DivisionId = @DivisionId,
        @RegionId = @RegionId, @DistributorId = @DistributorId, @MajorId = @MajorId, @MinorId = @MinorId,
        @CustomerCode = @CustomerCode, @IncludeTransfer = @IncludeTransfer, @customersegmentid = @customersegmentid
END
