-- The table type of prDefaultDistributor's @tblDefaultDistributor: the rows of 127's DefaultDistributorCsv file, in
-- its column order (the distributor, customer and item ids, padded to 15 digits by the page, and the from date).
CREATE TYPE DefaultDistributorType AS TABLE (
    DistributorId varchar(15) NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    FromDate varchar(30) NULL
)
