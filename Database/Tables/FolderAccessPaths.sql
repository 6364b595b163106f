-- The server folders that 109's FolderExplorer shows (FolderPath, a full path) under their names; each site's own setup.
CREATE TABLE FolderAccessPaths (
    FolderPath varchar(500) NOT NULL PRIMARY KEY,
    FolderName varchar(200) NULL
)
