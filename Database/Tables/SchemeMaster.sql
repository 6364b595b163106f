CREATE TABLE SchemeMaster (
    Id int NOT NULL PRIMARY KEY,
    LiftingUOM int NULL,
    FreeQuantityUOM int NULL
)
