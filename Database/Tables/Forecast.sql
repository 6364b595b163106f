-- A distributor's (TargetId) planned quantity of an item, with its brand, for a month, under a plan type
-- (Forecast.aspx's list: 1 plan, 2 forecast). Forecast.aspx inserts by position in this column order.
CREATE TABLE Forecast (
    PlanType int NULL,
    TargetId varchar(15) NULL,
    BrandId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Month int NULL,
    Year int NULL,
    Qty decimal(18,2) NULL
)
