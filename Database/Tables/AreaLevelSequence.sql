-- The levels of the area tree in their order (SeqNo); LevelId is a zero-padded number.
CREATE TABLE AreaLevelSequence (
    LevelId varchar(10) NOT NULL PRIMARY KEY,
    LevelName varchar(100) NULL,
    SeqNo int NULL,
    -- 321's Area Level Listing reads its highest value before it renumbers the levels (GenClass.GetNextID)
    DisplayOrder int NULL
)
