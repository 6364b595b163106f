-- Distributors' other transactions (adjustments), posted with the company's item.
CREATE TABLE OtherTransaction (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    ItemId varchar(15) NULL,
    ItemCode varchar(50) NULL,
    Quantity numeric(18,3) NULL,
    LastEditDate datetime NULL,
    -- 163's NewItemLink moves and rescales a deleted link's rows: their quantities, price list, rate and value.
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    PriceListId int NULL,
    Rate numeric(18,4) NULL,
    Value numeric(18,4) NULL
)
