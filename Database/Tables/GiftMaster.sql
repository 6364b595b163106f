CREATE TABLE GiftMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GiftName varchar(100) NULL
)
