-- The items of a dispatch (Order.DispatchDetails writes OrderId, ItemId, Qty positionally).
CREATE TABLE DispatchDetails (
    OrderId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Qty numeric(18,2) NULL
)
