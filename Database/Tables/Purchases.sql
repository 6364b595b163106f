CREATE TABLE Purchases (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    SupplierId varchar(15) NULL,
    ItemId varchar(15) NULL,
    PurchaseQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    BillNumber varchar(50) NULL,
    BillDate datetime NULL,
    SupplierCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    PriceToStockiest numeric(18,4) NULL,
    ExpiryDate datetime NULL,
    LastEditDate datetime NULL,
    Rate numeric(18,4) NULL,
    Value numeric(18,4) NULL,
    -- The received batch's number and manufacturing date (DepotStockReport; the batch is known by ExpiryDate).
    BatchNo varchar(50) NULL,
    MfgDate datetime NULL,
    -- 163's NewItemLink (a deleted link's rows re-priced): the price list the line was priced from.
    PriceListId int NULL
)
