-- A received order's lines (Order.Save inserts them by position: order, item, cases, date).
CREATE TABLE OrderReceivedDetails (
    OrderId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    Cases numeric(18, 2) NULL,
    Date datetime NULL
)
