-- Company purchase lines whose item code is not linked to an item yet.
CREATE TABLE UnlinkedCompanyPurchases (
    ItemCode varchar(50) NULL,
    ItemName varchar(200) NULL,
    ERPCode varchar(50) NULL,
    SupplierCode varchar(50) NULL,
    VoucherNumber varchar(50) NULL,  -- the purchase voucher's lines (149's DSRReport lists them)
    VoucherDate datetime NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    BottlePerCase int NULL,
    LastEditDate datetime NULL,
    -- The bill, price and expiry that 169's CompanyItemLinkCSV copies into CompanyPurchases when the code is linked.
    BillNumber varchar(50) NULL,
    BillDate datetime NULL,
    PriceToStockiest numeric(18,4) NULL,
    ExpiryDate datetime NULL,
    -- The quantities as written in the file and the line's hash, which 220's CompanyItemLink copies too.
    TextPurchaseQuantity varchar(50) NULL,
    TextFreeQuantity varchar(50) NULL,
    HashKey varchar(200) NULL
)
