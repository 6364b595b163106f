CREATE TABLE Employee (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    City varchar(100) NULL,
    Address varchar(500) NULL
)
