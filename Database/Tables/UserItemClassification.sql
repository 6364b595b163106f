CREATE TABLE UserItemClassification (
    UserId varchar(15) NOT NULL,
    ClassificationId varchar(15) NOT NULL,
    GroupId varchar(50) NULL,
    Type int NULL,
    ID int IDENTITY(1,1) NOT NULL
)
