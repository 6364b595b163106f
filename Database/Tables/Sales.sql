CREATE TABLE Sales (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    ChalanNumber varchar(50) NULL,
    ChalanDate datetime NULL,
    CustomerCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    PriceToStockiest numeric(18,4) NULL,
    ExpiryDate datetime NULL,
    LastEditDate datetime NULL,
    Flag varchar(10) NULL,
    -- 116's OnlineEntry: 1 for a sale keyed in with its cases and units, and the customer's MDM id.
    txtBPC int NULL,
    MDMID varchar(50) NULL,
    -- 163's NewItemLink (a deleted link's rows re-priced): the price list the line was priced from, its rate and value.
    PriceListId int NULL,
    Rate numeric(18,4) NULL,
    Value numeric(18,4) NULL
)
