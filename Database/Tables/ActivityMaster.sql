-- The kinds of activity that AssetActivityDetails records (giving a user access, taking it away …).
CREATE TABLE ActivityMaster (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL
)
