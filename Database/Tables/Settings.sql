CREATE TABLE Settings (
    Id varchar(50) NOT NULL PRIMARY KEY,
    Name varchar(500) NULL
)
