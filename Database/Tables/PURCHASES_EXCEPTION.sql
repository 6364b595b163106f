-- Purchase lines held back by the import's checks, by the distributor's item code (163's NewItemLink, and 164's Addlink, move its rows to the distributor's unknown item when a link is deleted).
CREATE TABLE PURCHASES_EXCEPTION (
    DistributorId varchar(15) NULL,
    ItemCode varchar(50) NULL,
    VoucherDate datetime NULL,
    ItemId varchar(15) NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL
)
