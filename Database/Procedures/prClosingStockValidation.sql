-- Distributor Closing Stock Validation (143's DistributorClosingStockValidation): for each distributor of @DistributorIds
-- (their ids, comma separated) and each item, the closing stock it last reported (ClosingStock, its latest
-- ClosingAsOnDate) beside the stock its own records give on that day (OpeningStock, purchases less sales, free
-- quantities included), and the difference. @HavingClause keeps the rows to check: MISMATCH (the two differ), NEGATIVE
-- (a closing stock below zero) or ALL. @Criteria and @value (a SubGroupMaster group, e.g. AREA, and one of its names)
-- keep the distributors linked to it in DistributorDetails; '' keeps all. @LoginId and @WhereId (the page's stored
-- criteria, which only narrow to the same distributors) are not needed.
CREATE PROCEDURE prClosingStockValidation
    @LoginId varchar(15),
    @DistributorIds varchar(max),
    @HavingClause varchar(20),
    @WhereId varchar(50),
    @Criteria varchar(50),
    @value nvarchar(200)
AS
BEGIN
    SET NOCOUNT ON
    SELECT d.DistributorId, d.Distributor INTO #Dist
    FROM PDistributor d
    WHERE CHARINDEX(',' + d.DistributorId + ',', ',' + REPLACE(@DistributorIds, ' ', '') + ',') > 0
      AND (ISNULL(@Criteria, '') = '' OR ISNULL(@value, '') = '' OR EXISTS (SELECT * FROM DistributorDetails dd INNER JOIN SubGroupMaster s ON s.Id = dd.SubGroupId AND s.GroupId = dd.GroupId
                                                                           WHERE dd.DistributorId = d.DistributorId AND dd.GroupId = @Criteria AND s.Name = @value))

    SELECT c.DistributorId, c.ItemId, MAX(c.ClosingAsOnDate) AS AsOn INTO #Last
    FROM ClosingStock c INNER JOIN #Dist d ON d.DistributorId = c.DistributorId
    GROUP BY c.DistributorId, c.ItemId

    SELECT l.DistributorId, l.ItemId, l.AsOn,
           (SELECT SUM(ISNULL(c.ClosingStock, 0)) FROM ClosingStock c WHERE c.DistributorId = l.DistributorId AND c.ItemId = l.ItemId AND c.ClosingAsOnDate = l.AsOn) AS Reported,
           ISNULL((SELECT SUM(ISNULL(o.Stock, 0)) FROM OpeningStock o WHERE o.DistributorId = l.DistributorId AND o.ItemId = l.ItemId AND o.Date < DATEADD(DAY, 1, l.AsOn)), 0)
         + ISNULL((SELECT SUM(ISNULL(p.PurchaseQuantity, 0) + ISNULL(p.FreeQuantity, 0)) FROM Purchases p WHERE p.DistributorId = l.DistributorId AND p.ItemId = l.ItemId AND p.VoucherDate < DATEADD(DAY, 1, l.AsOn)), 0)
         - ISNULL((SELECT SUM(ISNULL(s.SaleQuantity, 0) + ISNULL(s.FreeQuantity, 0)) FROM Sales s WHERE s.DistributorId = l.DistributorId AND s.ItemId = l.ItemId AND s.VoucherDate < DATEADD(DAY, 1, l.AsOn)), 0) AS Computed
    INTO #Check
    FROM #Last l

    SELECT d.Distributor, i.Item, CONVERT(varchar(11), c.AsOn, 106) AS [Closing As On Date],
           CAST(c.Reported AS numeric(18, 2)) AS [Closing Stock], CAST(c.Computed AS numeric(18, 2)) AS [Stock As Per Transactions],
           CAST(c.Reported - c.Computed AS numeric(18, 2)) AS [Difference]
    FROM #Check c
    INNER JOIN #Dist d ON d.DistributorId = c.DistributorId
    INNER JOIN PItem i ON i.ItemId = c.ItemId
    WHERE ISNULL(@HavingClause, 'ALL') = 'ALL'
       OR (@HavingClause = 'MISMATCH' AND c.Reported <> c.Computed)
       OR (@HavingClause = 'NEGATIVE' AND c.Reported < 0)
    ORDER BY d.Distributor, i.Item
    DROP TABLE #Check
    DROP TABLE #Last
    DROP TABLE #Dist
END
