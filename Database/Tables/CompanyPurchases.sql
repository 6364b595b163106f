-- Company purchase lines of linked items. The column order is the one that 169's CompanyItemLinkCSV's positional
-- INSERT … SELECT (and 220's CompanyItemLink's named list) fixes.
CREATE TABLE CompanyPurchases (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    SupplierId varchar(15) NULL,  -- the company supplier the line was bought from (149's DSRReport)
    ItemId varchar(15) NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    BillNumber varchar(50) NULL,
    BillDate datetime NULL,
    SupplierCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    PriceToStockiest numeric(18,4) NULL,
    ExpiryDate datetime NULL,
    InsertedDate datetime NULL,
    -- Whether the line was verified (1) on the Company Purchase Verification screen.
    Status bit NULL,
    -- the quantities as the distributor's file wrote them, and the line's hash, that 220's CompanyItemLink copies from
    -- UnlinkedCompanyPurchases when a code is linked
    TextPurchaseQuantity varchar(50) NULL,
    TextFreeQuantity varchar(50) NULL,
    HashKey varchar(200) NULL
)
