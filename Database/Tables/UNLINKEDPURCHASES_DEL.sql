-- As UNLINKEDSALES_DEL, for purchase files (in UnlinkedPurchases' layout): what prPostLinkedDiffPurchases takes out.
CREATE TABLE UNLINKEDPURCHASES_DEL (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    SupplierCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    BillNumber varchar(50) NULL,
    BillDate datetime NULL,
    BottlePerCase numeric(18,3) NULL,
    PriceToStockiest numeric(18,4) NULL,
    ExpiryDate varchar(50) NULL,
    LastEditDate datetime NULL,
    PriceListId smallint NULL,
    Rate numeric(18,4) NULL,
    Value numeric(18,4) NULL
)
