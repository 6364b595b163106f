-- Sales keyed in by hand for a distributor (ManualSalesEntry: the values in this order, then the time of entry).
-- Id numbers 015's entries, which give none; it is no key, as 116's OnlineEntry keeps an edited entry under its old Id.
CREATE TABLE ManualSalesEntry (
    Id int IDENTITY(1,1) NOT NULL,
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    SaleQuantity int NULL,
    FreeQuantity int NULL,
    ChalanNumber varchar(50) NULL,
    ChalanDate datetime NULL,
    CustomerCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    PriceToStockiest decimal(18, 2) NULL,
    ExpiryDate datetime NULL,
    LastEditDate datetime NULL,
    InsertedDate datetime NULL,
    -- 116's OnlineEntry keeps an entry that is changed or deleted as deleted (IsDelete, DeleteDate), with the changed
    -- one as a new entry under the same Id, and TransUpdateFlag 0 until prNEWCHANGE_ManualSalesUpdates posts the changes.
    IsDelete bit NULL,
    DeleteDate datetime NULL,
    TransUpdateFlag bit NULL
)
