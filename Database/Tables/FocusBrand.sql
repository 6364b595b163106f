-- The focus items of each area (095's FocusBrand, opened with ?TableName=FocusBrand): the item, the area,
-- and the area with the areas above it (fnGetUserAreaParent's AREACODEs, each followed by a comma).
CREATE TABLE FocusBrand (
    ItemId varchar(15) NULL,
    AreaId varchar(15) NULL,
    AreaParents varchar(4000) NULL
)
