-- What was done with an asset (a device, by its IMEI) and for which user: ActivityId is an ActivityMaster row.
CREATE TABLE AssetActivityDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AssetId varchar(15) NULL,
    UserId varchar(15) NULL,
    ImeiNO varchar(50) NULL,
    ActivityId int NULL,
    LastEditedBYId varchar(15) NULL,
    Remarks varchar(500) NULL,
    DateTime datetime NULL
)
