-- The dealers' own products (ItemLink: each distributor's code and name for a company item) of the distributors
-- in the user's areas, with the company item they are linked to; an empty item, division or distributor means all.
CREATE PROCEDURE prDealerProductMasterEnquiry
    @UserId varchar(15),
    @ItemId varchar(15),
    @DivisionId varchar(15),
    @DistributorId varchar(15)
AS
BEGIN
    SELECT d.Distributor, d.ERPCode AS [Distributor Code], i.Division, i.ItemAlias AS [Product Code], i.Item AS Product,
           l.Code AS [Dealer Product Code], l.Name AS [Dealer Product Name]
    FROM ItemLink l
    INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId
    INNER JOIN PItem i ON i.ItemId = l.TargetId
    WHERE d.AreaId IN (SELECT p.AreaId FROM AreaParentList p, UserAreaMapping m
                       WHERE m.UserId = @UserId AND p.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND (@ItemId = '' OR i.ItemId = @ItemId)
      AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
      AND (@DistributorId = '' OR d.DistributorId = @DistributorId)
    ORDER BY d.Distributor, i.ItemAlias, l.Code
END
