-- A distributor's stock of an item (ItemId: PItem's) as entered by hand: the opening stock that the manual stock and
-- sales sheet (114's ManualStockSalesExcel) starts from.
CREATE TABLE ManualStockAndSales (
    DistributorId varchar(15) NOT NULL,
    ItemId varchar(15) NOT NULL,
    OpeningStock int NULL
)
