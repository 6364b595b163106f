-- Purchases entered by hand (ManualPurchaseClass.Update inserts them by position after Id: distributor, voucher,
-- supplier, item, quantities, bill, codes, price, expiry, last edit and the time of entry).
CREATE TABLE ManualPurchaseEntry (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    SupplierId varchar(15) NULL,
    ItemId varchar(15) NULL,
    -- Whole units: the entry's edit mode reads them back and parses them as Int32 (280's ManualPurchaseGrid opens it).
    PurchaseQuantity int NULL,
    FreeQuantity int NULL,
    BillNumber varchar(50) NULL,
    BillDate datetime NULL,
    SupplierCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    PriceToStockiest numeric(18, 2) NULL,
    ExpiryDate datetime NULL,
    LastEditDate datetime NULL,
    InsertedDate datetime NULL
)
