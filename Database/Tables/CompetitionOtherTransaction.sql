-- Other transactions of competitors' items, by the distributor's item code (163's NewItemLink, and 164's Addlink, move its rows to the distributor's unknown item when a link is deleted).
CREATE TABLE CompetitionOtherTransaction (
    DistributorId varchar(15) NULL,
    ItemCode varchar(50) NULL,
    VoucherDate datetime NULL,
    ItemId varchar(15) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL
)
