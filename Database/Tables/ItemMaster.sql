CREATE TABLE ItemMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    DisplayOrder int NULL
)
