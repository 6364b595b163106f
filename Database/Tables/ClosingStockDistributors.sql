-- The distributors whose closing stock is posted (262's Distributor Settings Details), by a positional insert:
-- Distributorid, InsertedDate, IsCompanyPurchase, IsTPWisePosting.
CREATE TABLE ClosingStockDistributors (
    Distributorid varchar(15) NOT NULL,
    InsertedDate datetime NULL,
    IsCompanyPurchase bit NULL,
    IsTPWisePosting bit NULL
)
