CREATE TABLE AssetTypeClassificationMapping (
    AssetTypeId varchar(15) NOT NULL,
    AssetClassificationId varchar(15) NOT NULL,
    LabelName varchar(200) NULL,
    DataType varchar(50) NULL,
    Value varchar(1000) NULL,
    Sequence int NULL,
    -- 087's AssetDetails counts an asset type's labels by it.
    Id int IDENTITY(1,1) NOT NULL
)
