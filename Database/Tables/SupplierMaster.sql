-- The company's suppliers; each has its user (UserMaster: name, area).
CREATE TABLE SupplierMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL,
    -- SupplierDetails (104): the supplier's alias, contact person and whether it takes transfers.
    Alias varchar(100) NULL,
    ContactPerson varchar(100) NULL,
    Transfer int NULL,
    -- 226's DistributorDetails: the new distributor's unknown supplier's export code.
    ExportCode varchar(50) NULL
)
