CREATE TABLE State (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    CountryId int NULL
)
