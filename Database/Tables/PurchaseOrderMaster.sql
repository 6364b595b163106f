-- The purchase orders that the distributors' purchase-order portal keeps (085's PurchaseOrderEntry finds an order's distributor here).
CREATE TABLE PurchaseOrderMaster (
    Id int NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    OrderNumber varchar(50) NULL
)
