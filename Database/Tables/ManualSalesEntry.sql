-- Sales keyed in by hand for a distributor (ManualSalesEntry), in the order of the given positional inserts: Id, the
-- values, 116's IsDelete, DeleteDate and TransUpdateFlag, then the time of entry.
-- Id is a plain int that ManualSalesEntryId numbers when an insert leaves it out (164's ManualSales, 015's entries); it
-- is no key, as 230's Depletion Import, 186's Offline Entry, 326's Distributor Sales Entry Online and 116's OnlineEntry
-- give it themselves and keep an edited entry under its old Id.
CREATE TABLE ManualSalesEntry (
    Id int NOT NULL CONSTRAINT DF_ManualSalesEntry_Id DEFAULT (NEXT VALUE FOR ManualSalesEntryId),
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
    -- 116's OnlineEntry keeps an entry that is changed or deleted as deleted (IsDelete, DeleteDate), with the changed
    -- one as a new entry under the same Id, and TransUpdateFlag 0 until prNEWCHANGE_ManualSalesUpdates posts the changes.
    IsDelete bit NULL,
    DeleteDate datetime NULL,
    TransUpdateFlag bit NULL,
    InsertedDate datetime NULL
)
