CREATE TABLE Country (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL
)
