-- A supplier's code in the company's purchases, linked to a distributor.
CREATE TABLE SupplierLink (
    Code varchar(50) NULL,
    DistributorId varchar(15) NULL,
    Name varchar(200) NULL,
    LicenceType varchar(50) NULL,
    LicenceNo varchar(50) NULL,
    TargetId varchar(15) NULL,  -- the company's supplier it is linked to (empty while new)
    Id int IDENTITY(1,1),  -- the row's number (SupplierLinkCSV's UniqueId)
    IsLinkUpdated bit NULL,  -- set when the link is changed, until prPostLinkSupplier posts it
    UserId varchar(15) NULL,
    LastEditDate datetime NULL,
    -- AltaTec's posting (PostDataDeleteInsert) links a new supplier code to the distributor's unknown supplier: when.
    InsertDate datetime NULL,
    InsertedDate datetime NULL
)
