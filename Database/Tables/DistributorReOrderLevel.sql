-- The stock norm (re-order level) of a distributor's item for a month (Date: its first day); a row with a NULL Date
-- is the distributor's standing norm for the item (DistributorReOrderLevel.aspx).
CREATE TABLE DistributorReOrderLevel (
    DistributorId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Date datetime NULL,
    StockNorm numeric(18,2) NULL
)
