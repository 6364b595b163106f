CREATE TABLE AssetDetails (
    AssetId varchar(15) NULL,
    ClassificationID varchar(15) NULL
)
