-- Past links of distributors' customers (Code at DistributorId) to the company's customers (TargetId), each for FromDate to ToDate.
CREATE TABLE CustomerLog (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    LicenceType varchar(50) NULL,
    LicenceNumber varchar(50) NULL,
    TargetId varchar(15) NULL,
    Pincode varchar(20) NULL,
    Address varchar(500) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    HasSales bit NULL,
    IsLinkUpdated bit NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL
)
