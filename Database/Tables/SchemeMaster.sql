-- 164's UpdateSchemeMasterTORNEVIO (167's SchemeDetails_TORNEVIO) inserts positionally: Id, Name, FromDate, ToDate,
-- SchemeArea, GroupApplicable, ParentScheme, Groupavg lead.
CREATE TABLE SchemeMaster (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    SchemeArea varchar(1000) NULL,
    GroupApplicable bit NULL,
    ParentScheme varchar(15) NULL,
    Groupavg bit NULL,
    LiftingUOM int NULL,
    FreeQuantityUOM int NULL,
    IsInvoiceBasedScheme bit NULL,
    ValidatedOn datetime NULL,
    ValidatedByUser varchar(15) NULL,
    GroupScheme bit NULL,
    UploadFlag bit NULL,
    UploadedOn datetime NULL,
    UploadedByUser varchar(15) NULL,
    -- 186's SchemeRevert: each revert's note (Reverted,ByUser:..,OnDate:..), '|' between them.
    Remarks varchar(1000) NULL,
    -- 179's SchemeDeactivate: 1 while the scheme is in force (its boxes tick the schemes set to 0).
    Active bit NULL
)
