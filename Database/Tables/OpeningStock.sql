-- A distributor's opening-stock corrections (OpeningStockEntry.aspx): Stock is the counted quantity less the stock
-- expected on Date, valued at the price list's rate. Dated by invoice date; OpeningStockTPWise holds those dated by
-- challan date. The page inserts DistributorId, ItemId, Date, Stock, EntryDate, PriceListId, Rate, Value.
CREATE TABLE OpeningStock (
    DistributorId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Date datetime NULL,
    Stock numeric(18,3) NULL,
    EntryDate datetime NULL,
    PriceListId int NULL,
    Rate numeric(18,4) NULL,
    Value numeric(18,4) NULL
)
