-- Company purchase lines of linked items.
CREATE TABLE CompanyPurchases (
    ItemCode varchar(50) NULL,
    ItemId varchar(15) NULL,
    DistributorId varchar(15) NULL
)
