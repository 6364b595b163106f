-- The company's suppliers; each has its user (UserMaster: name, area).
CREATE TABLE SupplierMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL
)
