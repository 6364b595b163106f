-- Distributors' sales posted to history (prPostHistoricalTransData).
CREATE TABLE HistoricalSales (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    PriceToStockiest numeric(18,4) NULL
)
