CREATE TABLE AssetVendorMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    VendorName varchar(100) NULL,
    VendorAlias varchar(50) NULL,
    CreationDate datetime NULL,
    CreatedById varchar(15) NULL,
    UpdatedDate datetime NULL,
    UpdatedById varchar(15) NULL,
    IsActive bit NULL
)
