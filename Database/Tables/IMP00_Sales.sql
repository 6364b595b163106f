-- Distributors' sales lines as the file inspection (IFI) tool reads them from their files, waiting for the importing
-- flow (Status 1) or imported by it (Status 4: ImportedBy, ImportedOn). The lines of one file the tool read share its
-- LogId, with when it read them (LogDate).
CREATE TABLE IMP00_Sales (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    Status int NULL,
    ImportedBy varchar(15) NULL,
    ImportedOn datetime NULL,
    LogId varchar(50) NULL,
    LogDate datetime NULL
)
