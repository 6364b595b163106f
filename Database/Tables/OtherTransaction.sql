-- Distributors' other transactions (adjustments), posted with the company's item.
CREATE TABLE OtherTransaction (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    ItemId varchar(15) NULL,
    ItemCode varchar(50) NULL,
    Quantity numeric(18,3) NULL,
    LastEditDate datetime NULL
)
