-- The sales lines that a changed day file of a distributor no longer holds: AltaTec's differential import
-- (ImportINFile) loads them by position, in UnlinkedSales' layout, for prPostLinkedDiffSales to take out.
CREATE TABLE UNLINKEDSALES_DEL (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    ChalanNumber varchar(50) NULL,
    ChalanDate datetime NULL,
    Packing numeric(18,3) NULL,
    PRST numeric(18,2) NULL,
    ExpiryDate varchar(10) NULL,
    LastEditDate datetime NULL
)
