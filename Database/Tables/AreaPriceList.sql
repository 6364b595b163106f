-- A price list's link to a group (GroupId, e.g. DISTRIBUTOR) and one of its members (SubGroupId) for a period;
-- ToDate 1900-01-01 is open-ended. PriceListLinkingDetails inserts positionally: GroupId, SubGroupId, PriceListID,
-- FromDate, ToDate (ID is the identity, which the page edits a link by).
CREATE TABLE AreaPriceList (
    ID int IDENTITY(1,1) NOT NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL,
    PriceListID int NOT NULL,
    FromDate datetime NULL,
    ToDate datetime NULL
)
