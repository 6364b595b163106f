CREATE TABLE Settings (
    Id varchar(50) NOT NULL PRIMARY KEY,
    Name varchar(500) NULL,
    -- ImportOneDsitributor: the kind of a setting it adds ('Importing'), and who holds the import block from which page.
    SettingType varchar(50) NULL,
    Remark varchar(500) NULL
)
