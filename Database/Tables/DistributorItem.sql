CREATE TABLE DistributorItem (
    ItemId varchar(15) NOT NULL,
    DivisionId varchar(15) NULL,
    Division varchar(100) NULL,
    DivisionAlias varchar(100) NULL,
    ItemSequence varchar(250) NULL,
    ItemAliasSequence varchar(250) NULL
)
