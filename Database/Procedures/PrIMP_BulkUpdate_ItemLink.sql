-- The bulk import of 151's ItemLinkCSV (Settings ItemLink_BulkUpdate true): each row re-points its link (the
-- ItemLink or DATEITEMLINK row UniqueId of that distributor and code) to TargetId with its case/volume flags
-- ('TRUE'/'FALSE') and conversion, and moves the sales of that distributor's code on to TargetId (from the dated
-- link's FromDate, or all of them). Answers each row with its status, which the page writes to its result file.
CREATE PROCEDURE PrIMP_BulkUpdate_ItemLink
    @Data ItemLinkBulkUpdateType READONLY,
    @UserId varchar(15),
    @UpdatedThrough varchar(30),
    @SystemIP varchar(50)
AS
BEGIN
    UPDATE Sales SET ItemId = d.TargetId
    FROM Sales INNER JOIN @Data d ON d.DistributorId = Sales.DistributorId AND d.Code = Sales.ItemCode
    WHERE d.TableName = 'ITEMLINK' AND EXISTS (SELECT 1 FROM ItemLink l WHERE l.ID = d.UniqueId AND l.DistributorId = d.DistributorId AND l.Code = d.Code)

    UPDATE Sales SET ItemId = d.TargetId
    FROM Sales INNER JOIN @Data d ON d.DistributorId = Sales.DistributorId AND d.Code = Sales.ItemCode
    INNER JOIN DATEITEMLINK l ON l.Id = d.UniqueId AND l.DistributorId = d.DistributorId AND l.Code = d.Code
    WHERE d.TableName = 'DATEITEMLINK' AND Sales.VoucherDate >= l.FromDate AND (l.ToDate IS NULL OR Sales.VoucherDate <= l.ToDate)

    UPDATE ItemLink SET TargetId = d.TargetId,
           QuantityInCase = CASE WHEN d.QuantityInCase = 'TRUE' THEN 1 ELSE 0 END,
           UnitFromVolume = CASE WHEN d.UnitFromVolume = 'TRUE' THEN 1 ELSE 0 END,
           DealerEndConversion = d.DealerEndConversion
    FROM ItemLink INNER JOIN @Data d ON d.UniqueId = ItemLink.ID AND d.DistributorId = ItemLink.DistributorId AND d.Code = ItemLink.Code
    WHERE d.TableName = 'ITEMLINK'

    UPDATE DATEITEMLINK SET TargetId = d.TargetId,
           QuantityInCase = CASE WHEN d.QuantityInCase = 'TRUE' THEN 1 ELSE 0 END,
           UnitFromVolume = CASE WHEN d.UnitFromVolume = 'TRUE' THEN 1 ELSE 0 END,
           DealerEndConversion = d.DealerEndConversion
    FROM DATEITEMLINK INNER JOIN @Data d ON d.UniqueId = DATEITEMLINK.Id AND d.DistributorId = DATEITEMLINK.DistributorId AND d.Code = DATEITEMLINK.Code
    WHERE d.TableName = 'DATEITEMLINK'

    SELECT d.DistributorId, d.Code, d.TargetId, d.TableName, d.UniqueId,
           CASE WHEN EXISTS (SELECT 1 FROM ItemLink l WHERE d.TableName = 'ITEMLINK' AND l.ID = d.UniqueId AND l.DistributorId = d.DistributorId AND l.Code = d.Code AND l.TargetId = d.TargetId)
                  OR EXISTS (SELECT 1 FROM DATEITEMLINK l WHERE d.TableName = 'DATEITEMLINK' AND l.Id = d.UniqueId AND l.DistributorId = d.DistributorId AND l.Code = d.Code AND l.TargetId = d.TargetId)
                THEN 'Updated' ELSE 'Link not found' END AS UpdateStatus
    FROM @Data d
END
