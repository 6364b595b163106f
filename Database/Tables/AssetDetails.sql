CREATE TABLE AssetDetails (
    AssetId varchar(15) NULL,
    ClassificationID varchar(15) NULL,
    Id int IDENTITY(1,1) NOT NULL,
    ClassificationValue varchar(1000) NULL
)
