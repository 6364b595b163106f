-- The files uploaded for a purchase order (POD_PONumber).
CREATE TABLE POD_PONumberDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PODPONumberId int NULL,
    DocumentName varchar(500) NULL,
    DocumentPath varchar(500) NULL
)
