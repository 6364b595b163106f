-- AltaTec's posting (PostDataDeleteInsert, PostData), before the linked transactions are posted: each item code of the
-- imported sales, purchases and other transactions that its distributor has not linked yet is linked to the
-- distributor's unknown item (PDistributor.UnkItemId; a distributor without one keeps its new codes unlinked), dated the
-- import's day (@Date, dd/MMM/yyyy).
CREATE PROCEDURE SP_ItemLinkDiff
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO ItemLink (DistributorId, Code, Name, TargetId, InsertDate)
    SELECT DISTINCT u.DistributorId, u.ItemCode, '', d.UnkItemId, CONVERT(datetime, REPLACE(@Date, '/', ' '), 106)
    FROM (SELECT DistributorId, ItemCode FROM UnlinkedSales
          UNION SELECT DistributorId, ItemCode FROM UnlinkedPurchases
          UNION SELECT DistributorId, ItemCode FROM UnlinkedOtherTransaction) u, PDistributor d
    WHERE d.DistributorId = u.DistributorId AND ISNULL(d.UnkItemId, '') <> ''
      AND NOT EXISTS (SELECT 1 FROM ItemLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.ItemCode)
END
