-- The pictures taken of an asset (its files in UploadAssetImages/Gallery/<AssetId>/), at a customer's, by a user, with
-- where they were taken; VW_AssetImageGalleryDetails gives them to 154's ImageGallary (?AssetId=).
CREATE TABLE AssetImageGallery (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AssetId varchar(15) NULL,
    ImageName varchar(200) NULL,
    ImageDateTime datetime NULL,
    CustomerId varchar(15) NULL,
    UserId varchar(15) NULL,
    Latitude varchar(50) NULL,
    Longitude varchar(50) NULL,
    State varchar(100) NULL,
    City varchar(100) NULL
)
