-- The area tree's levels that AreaLevelMaster holds as columns (the level's name, and its id as name + 'ID'):
-- the region (the portal's region level, PortalRegionSequence) and the area.
INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000000002', 'Region', 2)
INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000000004', 'Area', 4)
