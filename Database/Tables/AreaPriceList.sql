-- A price list's link to a group (GroupId, e.g. DISTRIBUTOR) and one of its members (SubGroupId) for a period;
-- ToDate 1900-01-01 is open-ended.
CREATE TABLE AreaPriceList (
    PriceListID int NOT NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL
)
