-- A supplier's code in the company's purchases, linked to a distributor.
CREATE TABLE SupplierLink (
    Code varchar(50) NULL,
    DistributorId varchar(15) NULL
)
