-- The items a distributor takes from a distillery (AddDistributorLink inserts positionally: distributor, item, distillery).
CREATE TABLE DistributorItemLink (
    DistributorId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    DistilleryId varchar(15) NOT NULL
)
