-- A TSM's (TSMID) visit to an outlet (OutletId) on VisitDate, with the SKUs billed there; its positional insert (the
-- survey entry) fixes the order after the identity.
CREATE TABLE TSMSurvey (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TSMID varchar(15) NULL,
    OutletId varchar(15) NULL,
    VisitDate datetime NULL,
    EditDate datetime NULL,
    CreatedDate datetime NULL,
    SKUBilledCount int NULL,
    IsEdited bit NULL,
    -- 170's TSM Survey Entry sets it once the survey's competition grid is saved (the survey is complete).
    CompleteSurvey bit NULL
)
