-- The company's items with the ids of their groups (brand, flavour, size, type, class, group) and division: 136's Item
-- Master lists them (ItemDetails writes them). 133's Company Purchases Item Link reads a linked code's master item here.
CREATE TABLE PItemMaster (
    ItemId varchar(15) NOT NULL PRIMARY KEY,
    Item varchar(200) NULL,
    ItemAlias varchar(100) NULL,
    IsActive bit NULL,
    Volume numeric(18,3) NULL,
    BPC int NULL,
    DivisionId varchar(15) NULL,
    BrandId varchar(15) NULL,
    FlavourId varchar(15) NULL,
    ItemTypeId varchar(15) NULL,
    ItemSizeId varchar(15) NULL,
    ItemClassId varchar(15) NULL,
    ItemGroupId varchar(15) NULL
)
