-- 302's Live Distributor Upload Status: each active distributor under @UserId's areas with its latest file import
-- (FileWiseHashCode), its latest invoice in Sales, and the days since that import (none yet: NOT UPLOADED).
CREATE PROCEDURE prLiveDistributorUploadStatus
    @UserId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SELECT d.Distributor AS DISTRIBUTOR, d.ERPCode AS [ERP CODE],
        CONVERT(varchar(20), (SELECT MAX(f.LastImportDate) FROM FileWiseHashCode f WHERE f.DistributorId = d.DistributorId), 106) AS [LAST UPLOAD],
        CONVERT(varchar(20), (SELECT MAX(s.VoucherDate) FROM Sales s WHERE s.DistributorId = d.DistributorId), 106) AS [LAST INVOICE],
        CASE WHEN (SELECT MAX(f.LastImportDate) FROM FileWiseHashCode f WHERE f.DistributorId = d.DistributorId) IS NULL THEN 'NOT UPLOADED'
             ELSE CAST(DATEDIFF(day, (SELECT MAX(f.LastImportDate) FROM FileWiseHashCode f WHERE f.DistributorId = d.DistributorId), GETDATE()) AS varchar(10)) END AS [DAYS SINCE UPLOAD]
    FROM PDistributor d
    WHERE d.IsActive = 1
      AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
    ORDER BY d.Distributor
END
