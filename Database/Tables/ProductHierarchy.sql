-- The product tree: each node (ChildId, a SubGroupMaster row of group PRODUCTHIERARCHY) under its parent, at its level.
CREATE TABLE ProductHierarchy (
    ChildId varchar(15) NOT NULL,
    ParentId varchar(15) NULL,
    LevelId int NULL
)
