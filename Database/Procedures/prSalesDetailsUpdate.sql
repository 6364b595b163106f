-- Sales Additional Details Update (113's SalesAdditionalDetailsUpdate): the vouchers of @DistributorId ('' all) dated
-- from @FromDate to @ToDate whose hospital, surgeon and sales representative were recorded (SalesAdditionalDetails),
-- a row a recorded set, with the ids that its popup (087's SalesAdditionalDetailsUpdatePopup) is opened with.
CREATE PROCEDURE prSalesDetailsUpdate
    @DistributorId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SELECT a.VoucherNumber, CONVERT(varchar(11), v.VoucherDate, 106) AS VoucherDate, a.DistributorId, d.Distributor,
           ISNULL(a.HospitalId, '') AS HospitalId, ISNULL(h.ERPCode, '') AS HospitalCode, ISNULL(h.Party, '') AS Hospital,
           ISNULL(a.SurgeonId, '') AS SurgeonId, ISNULL(s.SurgeonName, '') AS Surgeon,
           ISNULL(a.SalesRepId, '') AS SalesRepId, ISNULL(u.Name, '') AS SalesRepresentative, ISNULL(a.Remark, '') AS Remark
    FROM SalesAdditionalDetails a
    INNER JOIN (SELECT DistributorId, VoucherNumber, MIN(VoucherDate) AS VoucherDate FROM Sales GROUP BY DistributorId, VoucherNumber) v
        ON v.DistributorId = a.DistributorId AND v.VoucherNumber = a.VoucherNumber
    INNER JOIN PDistributor d ON d.DistributorId = a.DistributorId
    LEFT JOIN PCustomer h ON h.CustomerId = a.HospitalId
    LEFT JOIN SurgeonMaster s ON CONVERT(varchar(15), s.Id) = a.SurgeonId
    LEFT JOIN UserMaster u ON u.Id = a.SalesRepId
    WHERE (ISNULL(@DistributorId, '') = '' OR a.DistributorId = @DistributorId)
      AND v.VoucherDate >= CONVERT(datetime, @FromDate) AND v.VoucherDate < DATEADD(day, 1, CONVERT(datetime, @ToDate))
    ORDER BY v.VoucherDate, a.VoucherNumber
END
