-- An outlet's (customer's) target for a month (1-12) of a financial year ('2024-2025'): of a brand (BrandId) when the
-- TARGETTYPE setting is '0', else of an item (ItemId).
CREATE TABLE OutletTarget (
    CustomerId varchar(15) NOT NULL,
    BrandId varchar(15) NULL,
    ItemId varchar(15) NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity numeric(18,3) NULL
)
