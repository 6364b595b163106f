-- The purchase-order portal's schemes (stubs/poportal keeps them here, in the site's database): 286's PO Scheme Details
-- reads the next Id (under which it files a scheme's documents), the documents' names (SupportingDocument, comma-separated)
-- and their removal; DistributorId and ItemId are the ids chosen, comma-separated, without their leading zeros.
CREATE TABLE PurchaseOrderSchemeMaster (
    Id int NOT NULL PRIMARY KEY,
    SchemeName varchar(100) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    DistributorId varchar(max) NULL,
    ItemId varchar(max) NULL,
    SchemeRule varchar(255) NULL,
    Benefits varchar(255) NULL,
    Remark varchar(255) NULL,
    SupportingDocument varchar(max) NULL,
    CreatedBy varchar(15) NULL,
    EditedBy varchar(15) NULL,
    DeletedBy varchar(15) NULL,
    IsDelete bit NOT NULL DEFAULT 0
)
