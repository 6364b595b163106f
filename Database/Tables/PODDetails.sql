-- The files uploaded for a delivery document (PODMaster), and what each is: the invoice, the proof of delivery, or
-- another paper with its remark.
CREATE TABLE PODDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PODMasterId int NULL,
    DocumentName varchar(500) NULL,
    DocumentPath varchar(500) NULL,
    IsInvoice bit NULL,
    IsPOD bit NULL,
    IsOther bit NULL,
    Remarks varchar(500) NULL
)
