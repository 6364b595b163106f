-- The clients (ClientId a number), with their alias and when they were added.
CREATE TABLE ClientMaster (
    ClientId int NOT NULL PRIMARY KEY,
    Client varchar(200) NULL,
    ClientAlias varchar(200) NULL,
    InsertedDate datetime NULL
)
