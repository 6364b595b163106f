-- A delivery document (an invoice or a claim, PODType as its unique key starts) that 255's PODDetails keeps the
-- uploaded proofs of delivery for; IsApproved (approved elsewhere) stops their deletion.
CREATE TABLE PODMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    CustomerId varchar(15) NULL,
    DocumentNumber varchar(100) NULL,
    DocumentDate datetime NULL,
    PODType varchar(20) NULL,
    InsertedDate datetime NULL,
    InsertedById varchar(15) NULL,
    IsApproved bit NULL
)
