-- A distributor's own item master, as its files name its items (280's ManualSalesStock counts the linked items whose
-- code is in it).
CREATE TABLE DISTRIBUTORSITEMMASTER (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL
)
