-- Depot stock as on a date (DepotStockReport.aspx): the distributor's (depot's) stock of each item batch on
-- @AsOnDate, its purchases less its sales up to that day, as in PrBatchwiseStockandSalesReport (a batch is known
-- by its expiry date, which Purchases and Sales both carry; its number and manufacturing date come from its
-- purchases). The columns follow the export's fixed header: SL, CODE, PRODUCT, QTY (PKT.), QTY (KGS.: packets
-- times PItem.UnitWeight), MFG.DT., BEST BEFORE, BATCH NO; a last row, CODE 'TOTAL', sums the quantities.
-- Only a distributor in the user's areas is reported.
CREATE PROCEDURE SP_DepotStockAsOn
    @UserId varchar(15),
    @AsOnDate varchar(30),
    @DistributorId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime
    SET @To = DATEADD(day, 1, CONVERT(datetime, @AsOnDate))

    SELECT ROW_NUMBER() OVER (ORDER BY i.Item, m.ExpiryDate) AS SL, i.ERPCode AS CODE, i.Item AS PRODUCT,
           SUM(m.Purchased - m.Sold) AS [QTY (PKT.)],
           SUM(m.Purchased - m.Sold) * ISNULL(i.UnitWeight, 0) AS [QTY (KGS.)],
           CONVERT(varchar(11), MIN(m.MfgDate), 106) AS [MFG.DT.],
           CONVERT(varchar(11), m.ExpiryDate, 106) AS [BEST BEFORE],
           ISNULL(MAX(m.BatchNo), '') AS [BATCH NO]
    INTO #DepotStock
    FROM (SELECT DistributorId, ItemId, ExpiryDate, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold, BatchNo, MfgDate FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, ExpiryDate, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0), NULL, NULL FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    INNER JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.DistributorId = @DistributorId
      AND m.VoucherDate < @To
      AND p.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                       WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%')
    GROUP BY i.ERPCode, i.Item, i.UnitWeight, m.ExpiryDate
    HAVING SUM(m.Purchased - m.Sold) <> 0

    IF EXISTS (SELECT 1 FROM #DepotStock)
        INSERT INTO #DepotStock (SL, CODE, PRODUCT, [QTY (PKT.)], [QTY (KGS.)], [MFG.DT.], [BEST BEFORE], [BATCH NO])
        SELECT COUNT(*) + 1, 'TOTAL', '', SUM([QTY (PKT.)]), SUM([QTY (KGS.)]), '', '', '' FROM #DepotStock

    SELECT * FROM #DepotStock ORDER BY SL
END
