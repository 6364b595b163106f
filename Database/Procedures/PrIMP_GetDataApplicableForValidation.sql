-- The files that the file inspection (IFI) tool read into IMP00_Sales and that wait for a user's validation (199's
-- IFIApprovedDataApplicableForValidation). @ActivityType 1: one row a file still waiting for the importing flow
-- (Status 1) that no one has approved or rejected yet (IMP_ValidationActionLog): its LogId, distributor, when it was
-- read and its lines. 2: the lines of file @LogID, with whether their customer and item codes are linked. 3: the list
-- again after a save, with what the user chose for the files validated today. @DistributorId '' leaves all distributors.
CREATE PROCEDURE PrIMP_GetDataApplicableForValidation
    @ActivityType smallint,
    @DistributorId varchar(10) = '',
    @LogID varchar(10) = ''
AS
BEGIN
    SET NOCOUNT ON
    IF @ActivityType = 2
    BEGIN
        SELECT p.Distributor, s.VoucherNumber AS [Invoice No], CONVERT(varchar(11), s.VoucherDate, 106) AS [Invoice Date],
               s.CustomerCode AS [Customer Code], s.ItemCode AS [Item Code], s.SaleQuantity AS [Sale Quantity], s.FreeQuantity AS [Free Quantity],
               CASE WHEN (SELECT NULLIF(MAX(c.TargetId), '') FROM CustomerLink c WHERE c.DistributorId = s.DistributorId AND c.Code = s.CustomerCode) IS NULL THEN 'No' ELSE 'Yes' END AS [Customer Linked],
               CASE WHEN (SELECT NULLIF(MAX(i.TargetId), '') FROM ItemLink i WHERE i.DistributorId = s.DistributorId AND i.Code = s.ItemCode) IS NULL THEN 'No' ELSE 'Yes' END AS [Item Linked]
        FROM IMP00_Sales s
        LEFT JOIN PDistributor p ON p.DistributorId = s.DistributorId
        WHERE s.LogId = @LogID
        ORDER BY s.VoucherDate, s.VoucherNumber, s.Id
        RETURN
    END

    SELECT s.LogId, p.Distributor, CONVERT(varchar(20), MIN(s.LogDate), 113) AS [Read On], COUNT(*) AS Lines,
           CASE MAX(v.Action) WHEN 1 THEN 'Approved' WHEN 2 THEN 'Rejected' ELSE '' END AS Validation
    FROM IMP00_Sales s
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    LEFT JOIN IMP_ValidationActionLog v ON CAST(v.LogId AS varchar(50)) = s.LogId
    WHERE s.Status = 1
      AND (ISNULL(@DistributorId, '') = '' OR s.DistributorId = @DistributorId)
      AND (v.Id IS NULL OR (@ActivityType = 3 AND v.InsertDateTime >= CONVERT(datetime, CONVERT(varchar(10), GETDATE(), 120))))
    GROUP BY s.LogId, p.Distributor
    ORDER BY MIN(s.LogDate), s.LogId
END
