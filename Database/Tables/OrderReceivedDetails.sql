-- The items of a received order and their quantities.
CREATE TABLE OrderReceivedDetails (
    OrderId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    Qty float NULL,
    Date datetime NULL
)
