-- The table type of prImportOpeningStockCSV's @Data: the rows of 142's ImportOpeningStockCSV file, in its template's
-- column order (the distributor and item ids, padded to 15 digits by the page, the unit's name and the quantity).
CREATE TYPE ImportOpeningStockType AS TABLE (
    DistributorId varchar(15) NULL,
    ItemId varchar(15) NULL,
    UOM varchar(100) NULL,
    Quantity varchar(30) NULL
)
