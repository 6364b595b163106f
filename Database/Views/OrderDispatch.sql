-- Each item of an order placed on a distillery (pid) with the cases placed, and each dispatch made against it (did)
-- with the cases dispatched (0 where none is made yet): 126's NewDispatch lists the orders with cases left to dispatch.
CREATE VIEW OrderDispatch AS
SELECT pm.Id AS pid, dm.Id AS did, pd.ItemId AS itemid, i.Name AS itemname, pd.Qty AS placed, ISNULL(dd.Qty, 0) AS dispatched
FROM OrderPlacedMaster pm
INNER JOIN OrderPlacedDetails pd ON pd.OrderId = pm.Id
LEFT JOIN DispatchMaster dm ON dm.OrderPlacedId = pm.Id
LEFT JOIN DispatchDetails dd ON dd.OrderId = dm.Id AND dd.ItemId = pd.ItemId
LEFT JOIN ItemMaster i ON i.Id = pd.ItemId
