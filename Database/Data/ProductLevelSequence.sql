-- The product tree's levels: AddNewProduct offers as parents the nodes above the last two levels.
INSERT INTO ProductLevelSequence (LevelId, LevelName, SeqNo) VALUES (1, 'Company', 1)
INSERT INTO ProductLevelSequence (LevelId, LevelName, SeqNo) VALUES (2, 'Division', 2)
INSERT INTO ProductLevelSequence (LevelId, LevelName, SeqNo) VALUES (3, 'Brand', 3)
INSERT INTO ProductLevelSequence (LevelId, LevelName, SeqNo) VALUES (4, 'Item', 4)
