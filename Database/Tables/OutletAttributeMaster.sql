-- The facilities an outlet may have (316's Outlet Attributes Details asks Yes or No for each).
CREATE TABLE OutletAttributeMaster (
    ID int NOT NULL PRIMARY KEY,
    Description varchar(200) NULL
)
