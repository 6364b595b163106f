CREATE TABLE RouteMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL
)
