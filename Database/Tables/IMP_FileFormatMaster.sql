-- The formats a distributor's import files can come in; 262's Distributor Settings Details offers them and preselects the default.
CREATE TABLE IMP_FileFormatMaster (
    FileFormatId int NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    IsDefault bit NULL
)
