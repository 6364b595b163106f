-- Each received order's item (rid, itemid, itemname) with the quantity received (recv) and the quantity
-- placed on distilleries so far (placed); recv - placed is what is still to be placed.
CREATE VIEW OrderPlacement AS
SELECT d.OrderId AS Rid, d.ItemId, i.Name AS ItemName, d.Qty AS Recv,
       ISNULL((SELECT SUM(pd.Qty) FROM OrderPlacedMaster pm, OrderPlacedDetails pd
               WHERE pm.OrderId = d.OrderId AND pd.PlacedId = pm.Id AND pd.ItemId = d.ItemId), 0) AS Placed
FROM OrderReceivedDetails d LEFT JOIN ItemMaster i ON i.Id = d.ItemId
