-- An outlet's (customer's) target for a month (1-12) of a financial year ('2024-2025'): of a brand (BrandId) when the
-- TARGETTYPE setting is '0', else of an item (ItemId). The column order is the one 298's InsertOutletTarget inserts in
-- (positional VALUES): the outlet's customer group, the customer, the brand, year, month, quantity, the target's date,
-- the item, whether it was set for the group's outlets ('True'/'False'), and the extra scheme rate.
CREATE TABLE OutletTarget (
    OutletId varchar(15) NULL,
    CustomerId varchar(15) NOT NULL,
    BrandId varchar(15) NULL,
    Year varchar(9) NOT NULL,
    Month int NOT NULL,
    Quantity numeric(18,3) NULL,
    [Date] datetime NULL,
    ItemId varchar(15) NULL,
    OutletCheck varchar(5) NULL,
    ExtraSchemeRate numeric(18,3) NULL
)
