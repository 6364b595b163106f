-- The customers each distributor sales representative serves (DistributorDBSRLinking moves them to another).
CREATE TABLE DistributorSalesRepresentativeCustomerMapping (
    Id int NOT NULL PRIMARY KEY,
    DistributorSalesRepresentativeMasterId int NOT NULL,
    CustomerId varchar(15) NOT NULL
)
