-- A distributor's own item code and name (Code, Name) as linked to the company's items.
CREATE TABLE ItemLink (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    TargetId varchar(15) NULL  -- the company's item it is linked to (empty while new)
)
