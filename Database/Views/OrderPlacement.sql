-- Each line of a received order (rid: the order) with the cases received and those placed on distilleries so far.
-- pid, the placement a line is tied to (317's EditOrderPlaced takes the lines of its placement's received order whose
-- pid is empty): these lines are the received order's, summed over its placements, so tied to none ('').
CREATE VIEW OrderPlacement AS
SELECT d.OrderId AS rid, d.ItemId AS itemid, i.Name AS itemname, d.Qty AS recv,
       CAST('' AS varchar(15)) AS pid,
       ISNULL((SELECT SUM(pd.Qty) FROM OrderPlacedMaster pm INNER JOIN OrderPlacedDetails pd ON pd.OrderId = pm.Id
               WHERE pm.OrderReceivedId = d.OrderId AND pd.ItemId = d.ItemId), 0) AS placed
FROM OrderReceivedDetails d
LEFT JOIN ItemMaster i ON i.Id = d.ItemId
