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
    -- the company the item belongs to (CompanyMaster; 235's Company Details keeps a company with items from deletion)
    CompanyId varchar(15) NULL
)
