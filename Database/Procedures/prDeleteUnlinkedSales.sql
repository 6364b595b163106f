-- Before a distributor's transaction file is imported (AltaTec's ImportADFile_New): its unlinked rows of that type
-- (SALE sales, PURCHASE purchases, ADJUSTMENT other transactions) dated in the file's period (DistributorDeletePeriod)
-- are deleted, so that the file's lines replace them.
CREATE PROCEDURE prDeleteUnlinkedSales
    @DistributorId varchar(15),
    @FileType varchar(50)
AS
BEGIN
    DECLARE @FromDate datetime, @ToDate datetime
    SELECT @FromDate = FromDate, @ToDate = ToDate FROM DistributorDeletePeriod WHERE DistributorId = @DistributorId AND FileType = @FileType
    IF @FileType = 'SALE'
        DELETE FROM UnlinkedSales WHERE DistributorId = @DistributorId AND VoucherDate BETWEEN @FromDate AND @ToDate
    IF @FileType = 'PURCHASE'
        DELETE FROM UnlinkedPurchases WHERE DistributorId = @DistributorId AND VoucherDate BETWEEN @FromDate AND @ToDate
    IF @FileType = 'ADJUSTMENT'
        DELETE FROM UnlinkedOtherTransaction WHERE DistributorId = @DistributorId AND VoucherDate BETWEEN @FromDate AND @ToDate
END
