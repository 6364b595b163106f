-- The kinds of activity on an asset (a device) that AssetActivityDetails records, found by Name.
CREATE TABLE ActivityMaster (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(50) NULL
)
