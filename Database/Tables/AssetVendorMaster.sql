CREATE TABLE AssetVendorMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    VendorName varchar(100) NULL,
    VendorAlias varchar(50) NULL
)
