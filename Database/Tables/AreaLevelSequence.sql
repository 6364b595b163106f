-- The levels of the area tree in their order (SeqNo); LevelId is a zero-padded number.
CREATE TABLE AreaLevelSequence (
    LevelId varchar(10) NOT NULL PRIMARY KEY,
    LevelName varchar(100) NULL,
    SeqNo int NULL
)
