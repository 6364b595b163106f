-- The master data's items (MDMItemLink shows one by its ID and links it to the local item of the same name).
CREATE TABLE MDMItem (
    ID varchar(50) NOT NULL PRIMARY KEY,
    NAME varchar(200) NULL,
    Volume__c varchar(50) NULL
)
