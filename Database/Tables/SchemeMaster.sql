CREATE TABLE SchemeMaster (
    Id int NOT NULL PRIMARY KEY,
    LiftingUOM int NULL,
    FreeQuantityUOM int NULL,
    Name varchar(200) NULL,
    SchemeArea varchar(1000) NULL,
    ParentScheme varchar(15) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    IsInvoiceBasedScheme bit NULL,
    ValidatedOn datetime NULL,
    ValidatedByUser varchar(15) NULL,
    GroupScheme bit NULL,
    UploadFlag bit NULL,
    UploadedOn datetime NULL,
    UploadedByUser varchar(15) NULL
)
