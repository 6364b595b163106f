CREATE TABLE District (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    StateId int NULL
)
