-- The report tiles of the sales analysis screen (SalesAnalysis_NewDesign): a tile (MENU_ID) under a menu
-- (MAIN_MENU_ID), its text, colour ('r,g,b'), size ('height,width') and the query it runs (FORM_URL).
CREATE TABLE MENU_MASTER (
    MENU_ID varchar(15) NOT NULL PRIMARY KEY,
    MAIN_MENU_ID varchar(15) NULL,
    FORM_NAME varchar(200) NULL,
    FORM_IMAGE varchar(200) NULL,
    MENU_TEXT varchar(200) NULL,
    FORM_URL varchar(4000) NULL,
    FORM_COLOR varchar(20) NULL,
    TILE_SIZE varchar(20) NULL,
    ISACTIVE bit NULL
)
