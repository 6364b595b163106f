CREATE TABLE UserItemClassification (
    UserId varchar(15) NOT NULL,
    ClassificationId varchar(15) NOT NULL
)
