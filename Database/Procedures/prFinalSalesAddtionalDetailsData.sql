-- Sales Additional Details' Excel import (SalesAdditionalDetails.aspx), after a voucher's details and batch numbers: a
-- voucher is saved with the batch numbers of its items (as the page's Save saves none without them), so a voucher
-- whose items were given none has its details taken back and stays on the list to be filled.
CREATE PROCEDURE prFinalSalesAddtionalDetailsData
    @DISTID varchar(15),
    @VOUCHERNO varchar(50)
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM SalesAdditionalBatchDetails WHERE DistributorId = @DISTID AND VoucherNumber = @VOUCHERNO)
        DELETE FROM SalesAdditionalDetails WHERE DistributorId = @DISTID AND VoucherNumber = @VOUCHERNO
END
