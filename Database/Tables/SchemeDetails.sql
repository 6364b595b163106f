-- A scheme's lists, one row a list: ControlId ITEM, DISTRIBUTOR, CUSTOMER … and its ids quoted and comma
-- separated in ControlValue ('I1','I2').
CREATE TABLE SchemeDetails (
    SchemeId int NOT NULL,
    ControlId varchar(50) NOT NULL,
    ControlValue varchar(max) NULL,
    -- 268's SchemeDetails, with the item classification tree (SCHEMEITEMCLASSIFICATION 2): the row of the value above it.
    ParentId int NULL
)
