CREATE TABLE AreaTree (
    AreaId varchar(15) NOT NULL,
    ParentId varchar(15) NULL,
    LevelId varchar(10) NULL,
    DisplayOrder int NULL
)
