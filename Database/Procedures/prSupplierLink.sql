-- The distributors' supplier codes under the user's areas: the linked ones (@PartyStatus 0; to one supplier when
-- @SupplierId is given) or the new ones (1), of one distributor when given, only those with purchases when
-- @HasTransaction is 1. @Log is taken and not used.
CREATE PROCEDURE prSupplierLink
    @UserId varchar(15),
    @DistributorId varchar(15),
    @PartyStatus smallint,
    @HasTransaction smallint,
    @SupplierId varchar(15),
    @Log varchar(50) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT l.Code, ISNULL(l.TargetId, '') AS SupplierId, d.Distributor, l.Name, d.Area, l.LicenceType, l.LicenceNo
    FROM SupplierLink l INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId
    WHERE d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m
                       WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND (@DistributorId = '' OR l.DistributorId = @DistributorId)
      AND ((@PartyStatus = 1 AND ISNULL(l.TargetId, '') = '') OR (@PartyStatus <> 1 AND ISNULL(l.TargetId, '') <> ''))
      AND (@SupplierId = '' OR l.TargetId = @SupplierId)
      AND (@HasTransaction <> 1 OR EXISTS (SELECT * FROM Purchases p WHERE p.DistributorId = l.DistributorId AND p.SupplierCode = l.Code))
    ORDER BY d.Distributor, l.Name
END
