-- The distributors whose sales lines (IMP00_Sales) are at @Status (1 waiting for the importing flow, 4 imported), one
-- row a distributor, or only @DistributorId's when given. The IFI bulk import page keys its grid on DistributorId as
-- an int.
CREATE PROCEDURE PrIMP_GetDistributorsListForImport
    @Status varchar(5),
    @DistributorId varchar(15) = ''
AS
BEGIN
    SELECT CAST(d.DistributorId AS int) AS DistributorId, d.Distributor, d.ERPCode, COUNT(*) AS Lines,
           MIN(s.VoucherDate) AS FromDate, MAX(s.VoucherDate) AS ToDate, MAX(s.ImportedOn) AS ImportedOn
    FROM IMP00_Sales s
    JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE s.Status = @Status AND (ISNULL(@DistributorId, '') = '' OR s.DistributorId = @DistributorId)
    GROUP BY d.DistributorId, d.Distributor, d.ERPCode
    ORDER BY d.Distributor
END
