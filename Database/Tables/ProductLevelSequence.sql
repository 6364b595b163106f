-- The levels of the product tree in their order (SeqNo); LevelId is the level's number.
CREATE TABLE ProductLevelSequence (
    LevelId int NOT NULL PRIMARY KEY,
    LevelName varchar(100) NULL,
    SeqNo int NULL
)
