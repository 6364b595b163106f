-- Shortage Report (280's ShortageReport.aspx, class ShortageReport): for the stockist @DistributorId ('' all the
-- stockists in @UserId's areas, the page's list), each item ordered from the distributors' orders (OrderReceivedMaster,
-- indent date within @FromDate..@ToDate) against what was dispatched to them in the period (DispatchMaster's date),
-- and what is still pending. The columns follow Export_Master_ExcelShortageReport's fixed header: SL, PRODUCT,
-- Ordered (cartons), Dispatch (cartons, kg), Pending (cartons, kg); kg is the quantity times PItem.UnitWeight, as in
-- SP_DepotStockAsOn. A last row, PRODUCT 'TOTAL', sums the columns.
CREATE PROCEDURE SP_ShortageReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @DistributorId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT DistributorId INTO #Stockist FROM PDistributor
    WHERE (ISNULL(@DistributorId, '') <> '' AND DistributorId = @DistributorId)
       OR (ISNULL(@DistributorId, '') = '' AND AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @UserId) AS usermultiarea
                                                         WHERE AreaParentId LIKE '%' + usermultiarea.UserAreaId + '%'))

    SELECT ItemId, SUM(Ordered) AS Ordered, SUM(Dispatched) AS Dispatched INTO #Qty
    FROM (SELECT d.ItemId, ISNULL(d.Qty, 0) AS Ordered, 0 AS Dispatched
          FROM OrderReceivedMaster m INNER JOIN OrderReceivedDetails d ON d.OrderId = m.Id
          WHERE m.DistributorId IN (SELECT DistributorId FROM #Stockist) AND m.IndentDate >= @From AND m.IndentDate < @To
          UNION ALL
          SELECT d.ItemId, 0, ISNULL(d.Qty, 0)
          FROM DispatchMaster m INNER JOIN DispatchDetails d ON d.OrderId = m.Id
          WHERE m.DistributorId IN (SELECT DistributorId FROM #Stockist) AND m.Date >= @From AND m.Date < @To) q
    GROUP BY ItemId

    SELECT ROW_NUMBER() OVER (ORDER BY ISNULL(i.Item, q.ItemId)) AS SL, ISNULL(i.Item, q.ItemId) AS PRODUCT,
           q.Ordered AS ORDERED, q.Dispatched AS DISPATCHED, q.Dispatched * ISNULL(i.UnitWeight, 0) AS [DISPATCHED KG],
           q.Ordered - q.Dispatched AS PENDING, (q.Ordered - q.Dispatched) * ISNULL(i.UnitWeight, 0) AS [PENDING KG]
    INTO #Shortage
    FROM #Qty q LEFT JOIN PItem i ON i.ItemId = q.ItemId

    IF EXISTS (SELECT 1 FROM #Shortage)
        INSERT INTO #Shortage (SL, PRODUCT, ORDERED, DISPATCHED, [DISPATCHED KG], PENDING, [PENDING KG])
        SELECT COUNT(*) + 1, 'TOTAL', SUM(ORDERED), SUM(DISPATCHED), SUM([DISPATCHED KG]), SUM(PENDING), SUM([PENDING KG]) FROM #Shortage

    SELECT * FROM #Shortage ORDER BY SL
END
