-- An item's units per level (249's ItemDetails): level 1 the bottles a case, each further level of UOMMaster
-- its own conversion; read by position (1 LevelId, 2 BPC).
CREATE TABLE ITEMBPC (
    ItemId varchar(15) NULL,
    LevelId int NULL,
    BPC float NULL
)
