-- Each area with the ids of the areas above it (and its own) in AreaParentId.
CREATE TABLE AreaParentList (
    AreaId varchar(15) NOT NULL,
    AreaParentId varchar(1000) NULL
)
