-- A distributor's closing stock of an item as on a date, with the stock in transit, the trucks waiting and the
-- inter depot transfers of that day (141's Closing Stock Report, through PrDistributorClosingStockReport; 163's
-- NewItemLink relinks its rows). ItemCode is the distributor's own code for the item.
CREATE TABLE ClosingStock (
    DistributorId varchar(15) NULL,
    ItemId varchar(15) NULL,
    ItemCode varchar(50) NULL,
    ClosingAsOnDate datetime NULL,
    ClosingStock numeric(18,3) NULL,
    StockInTransit numeric(18,3) NULL,
    TruckWaiting numeric(18,3) NULL,
    InterDepotTranfer numeric(18,3) NULL
)
