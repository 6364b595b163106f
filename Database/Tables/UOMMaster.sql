CREATE TABLE UOMMaster (
    Id int NOT NULL PRIMARY KEY,
    UOMDescription varchar(100) NULL,
    IsQuantity bit NULL,
    Formula varchar(100) NULL,
    -- The unit's size in the items' own units: '1' the base unit, 'PITEM.BPC' the item's BPC, '0' no quantity.
    ConvToBase varchar(50) NULL,
    -- The unit's key, that the dashboards pass to their procedures.
    UOMKey varchar(50) NULL,
    -- The unit's formula where ConvToBase is '0' (142's ImportOpeningStockCSV refuses a unit with neither).
    ConversionFormula varchar(100) NULL
)
