-- Every retail sale keyed in (116's OnlineEntry), kept with the date it was deleted.
CREATE TABLE RETAILSALES_Backup (
    CustomerId varchar(15) NULL,
    VoucherDate datetime NULL,
    ItemId varchar(15) NULL,
    SaleQuantity numeric(18,3) NULL,
    LastEditDate datetime NULL,
    DeleteDate datetime NULL
)
