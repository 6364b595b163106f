-- The company's items with the ids of their groups (brand, flavour, size, type, class, group) and division: 136's Item
-- Master lists them (ItemDetails writes them). 133's Company Purchases Item Link reads a linked code's master item here.
-- 249's ItemDetails copies a new item into PItem by a positional INSERT … SELECT of these columns in this order: PItem's
-- first columns are these, in the same order (a column added here goes into PItem at the same place).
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
    ItemGroupId varchar(15) NULL,
    -- 226's DistributorDetails writes a new distributor's unknown product here with PItem's columns.
    ERPCode varchar(50) NULL,
    TSMRelevance bit NULL,
    StockNorm numeric(18,2) NULL,
    CompanyId varchar(15) NULL,
    ItemSequence varchar(250) NULL,
    ItemAliasSequence varchar(250) NULL,
    Flavour varchar(100) NULL,
    -- the division's name and alias, which 273's AddBranchDivItem copies in when it links the item to a division
    Division varchar(100) NULL,
    DivisionAlias varchar(100) NULL,
    -- ItemMaster's ReportingUOMID, that 226's DistributorDetails (with PItem's columns) and 249's ItemDetails copy in
    ReportingUOMId varchar(15) NULL
)
