-- A received order's lines (Order.Save inserts them by position: order, item, quantity in cases, date; the order
-- pages and the order imports name the quantity Qty).
CREATE TABLE OrderReceivedDetails (
    OrderId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    Qty numeric(18, 2) NULL,
    Date datetime NULL
)
