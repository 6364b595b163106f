-- An item's MRP in a state (CostCard's save; positional insert: ItemId, StateId, MRP).
CREATE TABLE ItemMRP (
    ItemId varchar(15) NOT NULL,
    StateId varchar(15) NULL,
    MRP int NULL
)
