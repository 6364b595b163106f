-- The area tree's levels that AreaLevelMaster holds as columns (the level's name, and its id as name + 'ID'):
-- the region (the portal's region level, PortalRegionSequence) and the area; and the state and the district, a sales
-- rep's region and state (AreaUserRelevanceRegion and AreaUserRelevanceState, 285's Area User Relevance list).
INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000000002', 'Region', 2)
INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000000004', 'Area', 4)
INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000000003', 'State', 3)
INSERT INTO AreaLevelSequence (LevelId, LevelName, SeqNo) VALUES ('0000000005', 'District', 5)
