CREATE TABLE City (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    DistrictId int NULL
)
