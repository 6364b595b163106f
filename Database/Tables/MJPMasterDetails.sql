-- The visits of a journey plan: the day, and whom (EntityType 1 distributor, 2 retailer, 3 other work; EntityTypeID its id).
CREATE TABLE MJPMasterDetails (
    MJPMasterID int NOT NULL,
    PlannedDate datetime NULL,
    EntityType varchar(10) NULL,
    EntityTypeID varchar(15) NULL,
    CreatedByID varchar(15) NULL,
    CreatedDateTime datetime NULL,
    EditedByID varchar(15) NULL,
    EditedDateTime datetime NULL
)
