CREATE TABLE CustomerLink (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    LicenceType varchar(50) NULL,
    LicenceNo varchar(50) NULL,
    TargetId varchar(15) NULL,
    PinCode varchar(20) NULL,
    Address varchar(500) NULL,
    IsLinkUpdated bit NULL
)
