CREATE TABLE PItem (
    ItemId varchar(15) NOT NULL PRIMARY KEY,
    Item varchar(200) NULL,
    ItemAlias varchar(100) NULL,
    BrandId varchar(15) NULL,
    Brand varchar(100) NULL,
    ERPCode varchar(50) NULL,
    ItemSize varchar(50) NULL,
    ItemSizeId varchar(15) NULL,
    DivisionId varchar(15) NULL,
    Division varchar(100) NULL,
    DivisionAlias varchar(100) NULL,
    MajorId varchar(15) NULL,
    Major varchar(100) NULL,
    MinorId varchar(15) NULL,
    Minor varchar(100) NULL,
    -- 157's Classification Update sets it with MinorId and Minor.
    MinorAlias varchar(100) NULL,
    IsActive bit NULL,
    ClassificationId varchar(15) NULL,
    DivisionSequence varchar(100) NULL,
    DivisionAliasSequence varchar(100) NULL,
    ItemSizeAlias varchar(100) NULL,
    SizeSequence int NULL,
    ItemSizeSequence varchar(150) NULL,
    ItemSizeAliasSequence varchar(150) NULL,
    ItemType varchar(100) NULL,
    ItemTypeAlias varchar(100) NULL,
    FlavourId varchar(15) NULL,
    Flavour varchar(100) NULL,
    BrandSequence int NULL,
    BPC int NULL,
    BrandAlias varchar(100) NULL,
    BrandAliasSequence varchar(150) NULL,
    -- The item's default stock norm (DistributorReOrderLevel.aspx proposes it).
    StockNorm numeric(18,2) NULL,
    CompanyId varchar(15) NULL,
    ItemTypeId varchar(15) NULL,
    ItemGroupId varchar(15) NULL,
    ItemGroup varchar(100) NULL,
    -- '{' + the item's zero-padded display order + '}' + its name (alias): ItemSequence writes them.
    ItemSequence varchar(250) NULL,
    ItemAliasSequence varchar(250) NULL,
    -- The weight of one unit (packet) in kilograms: DepotStockReport's QTY (KGS.).
    UnitWeight numeric(18,3) NULL,
    -- Whether the TSMs' outlet survey asks about the item ('1'; 113's Dashboard Summary lists its brands).
    TSMRelevance bit NULL,
    -- The item's class (136's Item Master filters by it).
    ItemClassId varchar(15) NULL,
    ItemClass varchar(100) NULL,
    -- The item's sub group (201's Top N Outlet Report lists them as its categories).
    ItemSubGroupId varchar(15) NULL,
    ItemSubGroup varchar(100) NULL,
    -- Whether the item is of the company's own brands (1; 286's Executive Target Vs Achievement lists their brands).
    Flag bit NULL
)
