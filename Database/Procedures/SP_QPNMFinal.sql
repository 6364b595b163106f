-- 230's QPNM report (QPNM.aspx): for each item, the quantities of the month so far, from @FromDate (the first of the
-- month) to @TillDate (the day chosen), both 'yyyy/MM/dd': ordered by the distributors (OrderReceivedDetails, by the
-- order's IndentDate), placed with the distilleries (OrderPlacedDetails, by OrderPlacedMaster.Date) and dispatched
-- (DispatchDetails, by DispatchMaster.Date). Items with none of these in the range are left out.
CREATE PROCEDURE SP_QPNMFinal
    @TillDate varchar(30),
    @FromDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @TillDate))

    SELECT m.ItemId, SUM(m.Ordered) AS Ordered, SUM(m.Placed) AS Placed, SUM(m.Dispatched) AS Dispatched
    INTO #Moves
    FROM (SELECT d.ItemId, ISNULL(d.Qty, 0) AS Ordered, 0 AS Placed, 0 AS Dispatched
          FROM OrderReceivedDetails d INNER JOIN OrderReceivedMaster o ON o.Id = d.OrderId
          WHERE o.IndentDate >= @From AND o.IndentDate < @To
          UNION ALL
          SELECT d.ItemId, 0, ISNULL(d.Qty, 0), 0
          FROM OrderPlacedDetails d INNER JOIN OrderPlacedMaster o ON o.Id = d.OrderId
          WHERE o.Date >= @From AND o.Date < @To
          UNION ALL
          SELECT d.ItemId, 0, 0, ISNULL(d.Qty, 0)
          FROM DispatchDetails d INNER JOIN DispatchMaster o ON o.Id = d.OrderId
          WHERE o.Date >= @From AND o.Date < @To) m
    GROUP BY m.ItemId

    SELECT i.Name AS ITEM, CAST(m.Ordered AS numeric(18, 2)) AS ORDERED, CAST(m.Placed AS numeric(18, 2)) AS PLACED,
           CAST(m.Dispatched AS numeric(18, 2)) AS DISPATCHED
    FROM #Moves m INNER JOIN ItemMaster i ON i.Id = m.ItemId
    ORDER BY i.DisplayOrder, i.Name
END
