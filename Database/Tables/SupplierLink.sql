-- A distributor's supplier code (and the name, licence it came with), linked to the company's supplier (TargetId;
-- empty while new).
CREATE TABLE SupplierLink (
    Code varchar(50) NULL,
    DistributorId varchar(15) NULL,
    Name varchar(200) NULL,
    LicenceType varchar(50) NULL,
    LicenceNo varchar(50) NULL,
    TargetId varchar(15) NULL
)
