-- The unit-of-measure conversion keys and their formulas (144's UOMKeyDetails: select * reads the key at position 1
-- and the formula at 2; ID is the identity the popup is opened on).
CREATE TABLE UOMKey (
    ID smallint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UOMKey nvarchar(100) NULL,
    UOMFormula nvarchar(500) NULL
)
