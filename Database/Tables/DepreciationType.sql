-- The ways an asset's value is written down over its life span (AssetMaster.DepreciationType).
CREATE TABLE DepreciationType (
    Id varchar(15) NOT NULL PRIMARY KEY,
    DepreciationType varchar(50) NULL
)
