-- Distributors' other transactions (adjustments) whose item code is not linked yet.
CREATE TABLE UnlinkedOtherTransaction (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    ItemCode varchar(50) NULL,
    Quantity numeric(18,3) NULL
)
