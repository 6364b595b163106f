CREATE TABLE PItem (
    ItemId varchar(15) NOT NULL PRIMARY KEY,
    DivisionId varchar(15) NULL,
    Division varchar(100) NULL
)
