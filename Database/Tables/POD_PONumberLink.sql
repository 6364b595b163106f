-- The purchase orders (POD_PONumber) linked to a delivery document (PODMaster).
CREATE TABLE POD_PONumberLink (
    PODMasterId int NULL,
    PODPONumberId int NULL,
    InsertedDate datetime NULL,
    InsertedById varchar(15) NULL
)
