-- The history of one file (@LogId) that the file inspection (IFI) tool read into IMP00_Sales: each of its lines, whether
-- it still waits for the importing flow or was imported (by whom, when), and whether the distributor has linked its
-- customer and item codes (CustomerLink, ItemLink).
CREATE PROCEDURE PrIMP_LogIdHistory
    @LogId varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT p.Distributor, s.VoucherNumber AS [Invoice No], CONVERT(varchar(11), s.VoucherDate, 106) AS [Invoice Date],
           s.CustomerCode AS [Customer Code], s.ItemCode AS [Item Code], s.SaleQuantity AS [Sale Quantity], s.FreeQuantity AS [Free Quantity],
           CASE WHEN (SELECT NULLIF(MAX(c.TargetId), '') FROM CustomerLink c WHERE c.DistributorId = s.DistributorId AND c.Code = s.CustomerCode) IS NULL THEN 'No' ELSE 'Yes' END AS [Customer Linked],
           CASE WHEN (SELECT NULLIF(MAX(i.TargetId), '') FROM ItemLink i WHERE i.DistributorId = s.DistributorId AND i.Code = s.ItemCode) IS NULL THEN 'No' ELSE 'Yes' END AS [Item Linked],
           CASE WHEN s.Status = 4 THEN 'Imported' ELSE 'Waiting' END AS Status, s.ImportedBy AS [Imported By],
           CONVERT(varchar(20), s.ImportedOn, 113) AS [Imported On]
    FROM IMP00_Sales s
    LEFT JOIN PDistributor p ON p.DistributorId = s.DistributorId
    WHERE s.LogId = @LogId
    ORDER BY s.VoucherDate, s.VoucherNumber, s.Id
END
