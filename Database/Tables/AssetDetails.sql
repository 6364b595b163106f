CREATE TABLE AssetDetails (
    AssetId varchar(15) NULL,
    ClassificationID varchar(15) NULL,
    Id int IDENTITY(1,1) NOT NULL,
    ClassificationValue varchar(1000) NULL,
    AssetTypeID varchar(15) NULL,
    CreationDate datetime NULL,
    CreatedByID varchar(15) NULL,
    UpdatedDate datetime NULL,
    UpdatedByID varchar(15) NULL,
    IsActive bit NULL
)
