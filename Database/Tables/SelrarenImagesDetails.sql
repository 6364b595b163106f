-- The pictures a salesman takes with an order (OrderID: a SelrarenOrderMaster row); 154's ImageGallary shows them (?OrderId=).
CREATE TABLE SelrarenImagesDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderID int NULL,
    ImageName varchar(200) NULL,
    ImageDatetime datetime NULL
)
