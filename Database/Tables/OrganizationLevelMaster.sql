-- The levels of each OrganizationLevel (OLID), in SequenceNo order; OrganizationTree's OLMID.
CREATE TABLE OrganizationLevelMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    OLID varchar(15) NOT NULL,
    LevelName varchar(100) NULL,
    SequenceNo int NULL
)
