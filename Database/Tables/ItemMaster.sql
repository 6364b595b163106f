CREATE TABLE ItemMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    -- ItemSequence lists every item as 'Name (DisplayOrder)', 0 for an item not yet placed.
    Name varchar(200) NULL DEFAULT '',
    DisplayOrder int NULL DEFAULT 0,
    Alias varchar(200) NULL,
    -- Whether the TSMs' outlet survey asks about the item ('1'; 113's Dashboard Summary lists its sizes).
    TSMRelevance bit NULL,
    -- 167's Scheme Details: bottles a case; under 1 for draught beer, which its brand tree lists apart.
    BottlePerCase float NULL,
    -- 226's DistributorDetails: the rest of the new distributor's unknown product (its volume, codes, rates, unit).
    Volume float NULL,
    ExportCode varchar(50) NULL,
    SchemeBPC float NULL,
    ReportingQuantity varchar(50) NULL,
    ErpCode varchar(50) NULL,
    -- rate a gram (1) or a unit (0): 249's ItemDetails reads it as a bit when it opens an item
    RateApplicability bit NULL,
    IsActive bit NULL,
    IsDashboard bit NULL,
    StockNorm varchar(20) NULL,
    MRP float NULL,
    PTS float NULL,
    PTR float NULL,
    Rate float NULL,
    WeightInGrams float NULL,
    ReorderLevel float NULL,
    ReportingUOMID varchar(15) NULL,
    NetRate float NULL,
    -- the company the item belongs to (CompanyMaster; 235's Company Details keeps a company with items from deletion)
    CompanyId varchar(15) NULL,
    -- 249's ItemDetails: the product hierarchy node the item was added under (090's Hierarchylevel passes it)
    HierarchyID varchar(15) NULL
)
