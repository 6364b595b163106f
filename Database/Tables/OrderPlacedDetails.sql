-- The items of a placed order (positionally: the placed order, the item, the quantity).
CREATE TABLE OrderPlacedDetails (
    PlacedId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    Qty float NULL
)
