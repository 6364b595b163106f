CREATE TABLE UserType (
    Id int NOT NULL PRIMARY KEY,
    UserName varchar(100) NULL,
    UserGroup varchar(100) NULL
)
