-- Received orders placed on a distillery (Order.SavePlacementMaster inserts by position).
CREATE TABLE OrderPlacedMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    OrderReceivedId varchar(15) NULL,
    DistilleryId varchar(15) NULL,
    Date datetime NULL,
    Remarks varchar(500) NULL
)
