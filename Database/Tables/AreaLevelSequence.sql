CREATE TABLE AreaLevelSequence (
    LevelId varchar(10) NOT NULL,
    LevelName varchar(100) NULL,
    SeqNo int NULL
)
