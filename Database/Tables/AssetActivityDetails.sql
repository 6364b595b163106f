-- Each activity (ActivityMaster) recorded for a user, with when and by whom; rows are only added.
CREATE TABLE AssetActivityDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL,
    ActivityId int NULL,
    DateTime datetime NULL,
    LastEditedBYId varchar(15) NULL
)
