-- Distributors' sales lines whose customer or item code is not linked yet.
CREATE TABLE UnlinkedSales (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    -- AltaTec's import loads a sales file's rows by position (SqlBulkCopy): these follow the seven above in its order.
    ChalanNumber varchar(50) NULL,
    ChalanDate datetime NULL,
    Packing numeric(18,3) NULL,
    PRST numeric(18,2) NULL,
    ExpiryDate varchar(10) NULL,
    LastEditDate datetime NULL
)
