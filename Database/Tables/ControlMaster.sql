CREATE TABLE ControlMaster (
    Id numeric(18,3) NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    Selected bit NULL,
    Url varchar(500) NULL,
    MenuId varchar(20) NULL,
    Tile_Color varchar(50) NULL,
    Main_Menu_Id int NULL,
    Alias varchar(200) NULL,
    MenuDescription varchar(500) NULL,
    MenuImage varchar(200) NULL,
    -- 1: SubMenu opens page4.aspx in the screen's place while an import runs (settings IMPORTINGPROCESS '1');
    -- empty counts as 1.
    IsBlockAccessForImporting bit NULL
)
