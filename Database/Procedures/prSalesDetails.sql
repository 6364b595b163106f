-- Sales Details Remarks Report (179's SalesDetailsRemarksReport): the hospital, surgeon, sales representative and remark
-- recorded for the vouchers (SalesAdditionalDetails) of @DistributorId ('' all), a row a recorded set.
CREATE PROCEDURE prSalesDetails
    @DistributorId varchar(15)
AS
BEGIN
    SELECT d.Distributor, a.VoucherNumber, ISNULL(h.ERPCode, '') AS HospitalCode, ISNULL(h.Party, '') AS Hospital,
           ISNULL(s.SurgeonName, '') AS Surgeon, ISNULL(u.Name, '') AS SalesRepresentative, ISNULL(a.Remark, '') AS Remark
    FROM SalesAdditionalDetails a
    INNER JOIN PDistributor d ON d.DistributorId = a.DistributorId
    LEFT JOIN PCustomer h ON h.CustomerId = a.HospitalId
    LEFT JOIN SurgeonMaster s ON CONVERT(varchar(15), s.Id) = a.SurgeonId
    LEFT JOIN UserMaster u ON u.Id = a.SalesRepId
    WHERE ISNULL(@DistributorId, '') = '' OR a.DistributorId = @DistributorId
    ORDER BY d.Distributor, a.VoucherNumber
END
