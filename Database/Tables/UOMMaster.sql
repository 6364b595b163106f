-- The units of measure. 256's UOMDetails adds them by a positional INSERT … VALUES of six values (description,
-- ConvToBase, Formula, UOMKey, IsQuantity, ConversionFormula) and reads select * by those positions, so Id is the
-- identity and the columns stand in that order.
CREATE TABLE UOMMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UOMDescription varchar(100) NULL,
    -- The unit's size in the items' own units: '1' the base unit, 'PITEM.BPC' the item's BPC, '0' no quantity.
    ConvToBase varchar(50) NULL,
    Formula varchar(100) NULL,
    -- The unit's key, that the dashboards pass to their procedures.
    UOMKey varchar(50) NULL,
    IsQuantity bit NULL,
    -- The unit's formula where ConvToBase is '0' (142's ImportOpeningStockCSV refuses a unit with neither).
    ConversionFormula varchar(100) NULL
)
