CREATE TABLE AreaLevelMaster (
    AreaId varchar(15) NOT NULL PRIMARY KEY,
    Area varchar(100) NULL,
    RegionId varchar(15) NULL,
    Region varchar(100) NULL,
    City varchar(100) NULL,
    State varchar(100) NULL,
    StateId varchar(15) NULL,
    -- 215's Omron Stock and Sales Report lists the zones under a region (CityId) and the sub-zones under a zone.
    CityId varchar(15) NULL,
    Zone varchar(100) NULL,
    ZoneId varchar(15) NULL,
    SubZone varchar(100) NULL,
    SubZoneId varchar(15) NULL,
    -- 201's Top N Outlet Report: the district (its State list) of the area.
    DistrictId varchar(15) NULL,
    District varchar(100) NULL
)
