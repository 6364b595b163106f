-- Each area with the ids of the areas above it (and its own) in AreaParentId.
CREATE TABLE AreaParentList (
    AreaId varchar(15) NOT NULL,
    Area varchar(200) NULL,
    AreaAlias varchar(200) NULL,
    AreaParentId varchar(4000) NULL
)
