-- The company's own items (posted), by ItemId: a linked purchase code's master item (CompanyItemLink.TargetId).
CREATE TABLE PItemMaster (
    ItemId varchar(15) NOT NULL PRIMARY KEY,
    Item varchar(200) NULL,
    ItemAlias varchar(100) NULL
)
