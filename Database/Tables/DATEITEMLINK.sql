-- A distributor's item code linked to the company's item (TargetId) for a span of dates (FromDate to ToDate):
-- the dated twin of ItemLink, as 151's ItemLinkCSV reads and re-points it.
CREATE TABLE DATEITEMLINK (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    TargetId varchar(15) NULL,
    BottlePerCase varchar(20) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    QuantityInCase bit NULL,
    UnitFromVolume bit NULL,
    DealerEndConversion float NULL,
    -- 163's NewItemLink: whether a user changed the link, who and when.
    IsLinkUpdated bit NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL
)
