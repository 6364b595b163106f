-- An order placed on a distillery for a received order (GenerateOrderPlaced inserts positionally: id, the
-- received order, the distillery, the placement date, remarks).
CREATE TABLE OrderPlacedMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    OrderId varchar(15) NULL,
    DistilleryId varchar(15) NULL,
    PlacedDate datetime NULL,
    Remarks varchar(500) NULL
)
