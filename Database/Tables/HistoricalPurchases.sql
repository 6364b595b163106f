-- Distributors' purchases posted to history (prPostHistoricalTransData).
CREATE TABLE HistoricalPurchases (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    SupplierId varchar(15) NULL,
    ItemId varchar(15) NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    Value numeric(18,4) NULL
)
