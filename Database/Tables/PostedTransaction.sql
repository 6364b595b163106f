-- Sales summed by day under the three classifications that the GraphParameters setting names (Key1-Key3: the
-- ids of the item's or customer's groups), as prCreatePostedTransaction builds it.
CREATE TABLE PostedTransaction (
    DistributorId varchar(15) NULL,
    VoucherDate datetime NULL,
    Key1 varchar(15) NULL,
    Key2 varchar(15) NULL,
    Key3 varchar(15) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    -- The year of the sales' day (078's SchemeImpactReport lists the years).
    InvoiceYear int NULL
)
