CREATE TABLE CustomerMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL
)
