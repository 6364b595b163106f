-- A dealer's (customer's) sales entry settings, as DistributorFileTypeSettings' for a distributor: 116's OnlineEntry
-- lists the customers of ModuleType 1 for their retail (tertiary) sales.
CREATE TABLE CustomerFileTypeSettings (
    CustomerId varchar(15) NOT NULL,
    ModuleType int NULL,
    Period int NULL,
    QtyType int NULL,
    SaleQuantity bit NULL,
    FreeQuantity bit NULL,
    Voucher bit NULL,
    Item bit NULL,
    Brand bit NULL,
    Chalan bit NULL,
    ChalanDate bit NULL,
    Price bit NULL
)
