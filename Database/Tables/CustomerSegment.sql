CREATE TABLE CustomerSegment (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL
)
