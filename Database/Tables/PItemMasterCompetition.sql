-- The competitors' items, as PItemMaster holds the company's: 136's Item Master lists them with its own unless Own
-- Items is ticked.
CREATE TABLE PItemMasterCompetition (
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
    -- the division's name and alias, which 273's AddBranchDivItem copies in when it links the item to a division
    Division varchar(100) NULL,
    DivisionAlias varchar(100) NULL
)
