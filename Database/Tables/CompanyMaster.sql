-- The companies items belong to (ImportItemMasterCSV checks an item's CompanyID here).
CREATE TABLE CompanyMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    Alias varchar(200) NULL,
    IsCompetitor bit NULL
)
