-- A distributor's own customer master, as its files name its customers (the customer side of DISTRIBUTORSITEMMASTER).
-- 226's DistributorDetails clears a distributor's rows here when it deletes the distributor.
CREATE TABLE DISTRIBUTORSCUSTOMERMASTER (
    DistributorId varchar(15) NULL
)
