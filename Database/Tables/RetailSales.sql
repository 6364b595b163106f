-- A dealer's (customer's) sales to its own customers, keyed in by day or month (116's OnlineEntry).
CREATE TABLE RETAILSALES (
    CustomerId varchar(15) NULL,
    VoucherDate datetime NULL,
    ItemId varchar(15) NULL,
    SaleQuantity numeric(18,3) NULL,
    LastEditDate datetime NULL
)
