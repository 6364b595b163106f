-- The distributor that supplies a customer an item, from FromDate until ToDate (NULL: still).
CREATE TABLE DefaultDistributor (
    DistributorId varchar(15) NOT NULL,
    CustomerId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    FromDate datetime NOT NULL,
    ToDate datetime NULL,
    InsertDate datetime NULL
)
