-- A client's tracked tables (multi-client installs).
CREATE TABLE Tracker (
    ID int NOT NULL PRIMARY KEY,
    ClientID int NULL,
    TableName varchar(100) NULL,
    TrackerName varchar(100) NULL
)
