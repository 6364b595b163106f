CREATE TABLE AssetMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    AssetType varchar(15) NULL,
    AssetManufacturer varchar(15) NULL,
    AssetOwnership varchar(15) NULL,
    AssetStatus varchar(15) NULL,
    UserId varchar(15) NULL,
    Imei varchar(50) NULL,
    IsActive bit NULL,
    AssetNo varchar(50) NULL,
    AssetName varchar(200) NULL
)
