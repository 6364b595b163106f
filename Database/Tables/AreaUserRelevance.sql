-- The regions and states (the area levels that the AreaUserRelevanceRegion and AreaUserRelevanceState settings name,
-- AreaLevelMaster's ids) that each sales rep is relevant to.
CREATE TABLE AreaUserRelevance (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SalesRepName varchar(100) NULL,
    RegionId varchar(15) NULL,
    StateId varchar(15) NULL,
    InsertDate datetime NULL,
    LastEditDatetime datetime NULL
)
