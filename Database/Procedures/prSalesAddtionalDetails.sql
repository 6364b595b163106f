-- Sales Additional Details' Excel import (SalesAdditionalDetails.aspx), one filled voucher row of the sheet: the voucher's
-- hospital, surgeon, sales representative, remark and surgery date. A voucher that has details already is replaced, its
-- old row kept in the log with who imported and when (as the page's Update does).
CREATE PROCEDURE prSalesAddtionalDetails
    @UserID varchar(15),
    @DISTID varchar(15),
    @VOUCHERNO varchar(50),
    @HOSPITALID varchar(15),
    @SURGEONID varchar(15),
    @SALESREPID varchar(15),
    @REMARK varchar(500),
    @DATE varchar(50)
AS
BEGIN
    INSERT INTO SalesAdditionalDetailsLog (DistributorId, VoucherNumber, HospitalId, SurgeonId, SalesRepId, Remark, DateOfSurgery, LogUserId, LogDate)
    SELECT DistributorId, VoucherNumber, HospitalId, SurgeonId, SalesRepId, Remark, DateOfSurgery, @UserID, GETDATE()
    FROM SalesAdditionalDetails WHERE DistributorId = @DISTID AND VoucherNumber = @VOUCHERNO

    DELETE FROM SalesAdditionalDetails WHERE DistributorId = @DISTID AND VoucherNumber = @VOUCHERNO

    INSERT INTO SalesAdditionalDetails (DistributorId, VoucherNumber, HospitalId, SurgeonId, SalesRepId, Remark, DateOfSurgery)
    VALUES (@DISTID, @VOUCHERNO, @HOSPITALID, @SURGEONID, @SALESREPID, @REMARK, @DATE)
END
