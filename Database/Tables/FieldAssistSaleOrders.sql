-- The field app's sale orders, one row an order line: the order's number and date, the salesman (UserId) who took it,
-- the distributor it goes to, the outlet (CustomerId) that ordered, the item, its quantity and rate.
CREATE TABLE FieldAssistSaleOrders (
    OrderNumber varchar(50) NOT NULL,
    OrderDate datetime NOT NULL,
    UserId varchar(15) NOT NULL,
    DistributorId varchar(15) NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Quantity decimal(18,3) NULL,
    Rate decimal(18,2) NULL
)
