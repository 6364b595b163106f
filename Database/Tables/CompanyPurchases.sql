-- Company purchase lines of linked items.
CREATE TABLE CompanyPurchases (
    ItemCode varchar(50) NULL,
    ItemId varchar(15) NULL,
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    PriceToStockiest numeric(18,4) NULL,
    SupplierId varchar(15) NULL,  -- the company supplier the line was bought from (149's DSRReport)
    SupplierCode varchar(50) NULL,
    InsertedDate datetime NULL,
    -- Whether the line was verified (1) on the Company Purchase Verification screen.
    Status bit NULL
)
