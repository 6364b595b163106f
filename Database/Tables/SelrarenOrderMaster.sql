-- The orders that salesmen take from customers (EntityId: the customer's id as a number), with the invoice that
-- answers each; UserId: the salesman who took it.
CREATE TABLE SelrarenOrderMaster (
    Id int NOT NULL PRIMARY KEY,
    EntityId int NULL,
    CurrentDateTime datetime NULL,
    InvoiceNumber varchar(50) NULL,
    InvoiceDate datetime NULL,
    EditedDate datetime NULL,
    UserId varchar(15) NULL,
    -- 154's ImageGallary: where the order was taken.
    latitude varchar(50) NULL,
    Longitude varchar(50) NULL,
    -- 271's DispatchOrder: the distributor the order goes to (PDistributor.DistributorId as a number).
    DefaultDistributorId int NULL,
    -- 284's OrderFullfilment: the day the customer expects the goods.
    ExpectedDeliveryDate datetime NULL
)
