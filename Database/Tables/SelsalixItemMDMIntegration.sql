-- The local item (PItem) that each master-data item (MDMItem) is linked to.
CREATE TABLE SelsalixItemMDMIntegration (
    ItemId varchar(15) NOT NULL,
    MDMID varchar(50) NOT NULL
)
