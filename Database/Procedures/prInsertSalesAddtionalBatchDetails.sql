-- Sales Additional Details' Excel import (SalesAdditionalDetails.aspx): the batch number given on the sheet to an item of a
-- voucher, in place of the one it had.
CREATE PROCEDURE prInsertSalesAddtionalBatchDetails
    @DISTID varchar(15),
    @VOUCHERNO varchar(50),
    @ITEMCODE varchar(50),
    @BATCHNO varchar(50)
AS
BEGIN
    DELETE FROM SalesAdditionalBatchDetails WHERE DistributorId = @DISTID AND VoucherNumber = @VOUCHERNO AND ItemCode = @ITEMCODE

    INSERT INTO SalesAdditionalBatchDetails (DistributorId, VoucherNumber, ItemCode, BatchNumber)
    VALUES (@DISTID, @VOUCHERNO, @ITEMCODE, @BATCHNO)
END
