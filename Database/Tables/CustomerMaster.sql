CREATE TABLE CustomerMaster (
    Id varchar(15) NOT NULL PRIMARY KEY
)
