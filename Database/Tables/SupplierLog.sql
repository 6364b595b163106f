-- Supplier codes met in distributors' files and not yet in SupplierLink, with the supplier they are linked to.
CREATE TABLE SupplierLog (
    Id int IDENTITY(1,1),
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    LicenceNumber varchar(50) NULL,
    TargetId varchar(15) NULL,
    IsLinkUpdated bit NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL
)
