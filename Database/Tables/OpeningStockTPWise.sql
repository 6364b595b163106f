-- OpeningStock's corrections for stock dated by challan date (the second ConsiderReportDate option).
CREATE TABLE OpeningStockTPWise (
    DistributorId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Date datetime NULL,
    Stock numeric(18,3) NULL,
    EntryDate datetime NULL,
    PriceListId int NULL,
    Rate numeric(18,4) NULL,
    Value numeric(18,4) NULL
)
