-- A TSM's launch entry of a brand for a day: the outlets planned and reached (its sizes in DSRLaunchDetail).
CREATE TABLE DSRLaunch (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Date datetime NULL,
    UserId varchar(15) NULL,
    BrandId varchar(15) NULL,
    OutletPlan int NULL,
    OutletActual int NULL
)
