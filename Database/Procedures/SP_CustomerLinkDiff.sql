-- AltaTec's posting (PostDataDeleteInsert, PostData), before the linked sales are posted: each customer code of the
-- imported sales (UnlinkedSales) that its distributor has not linked yet is linked to the distributor's unknown customer
-- (PDistributor.UnkCustomerId; a distributor without one keeps its new codes unlinked), dated the import's day (@Date,
-- dd/MMM/yyyy).
CREATE PROCEDURE SP_CustomerLinkDiff
    @Date varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId, InsertDate)
    SELECT DISTINCT u.DistributorId, u.CustomerCode, '', d.UnkCustomerId, CONVERT(datetime, REPLACE(@Date, '/', ' '), 106)
    FROM UnlinkedSales u, PDistributor d
    WHERE d.DistributorId = u.DistributorId AND ISNULL(d.UnkCustomerId, '') <> ''
      AND NOT EXISTS (SELECT 1 FROM CustomerLink l WHERE l.DistributorId = u.DistributorId AND l.Code = u.CustomerCode)
END
