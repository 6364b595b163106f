-- A placement's lines (Order.SavePlacementDetails inserts by position: placement, item, quantity).
CREATE TABLE OrderPlacedDetails (
    OrderId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    Qty numeric(18, 2) NULL
)
