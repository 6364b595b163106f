-- The remark kept with an item link (ItemLinkId: the link row's ID), which 163's NewItemLink shows.
CREATE TABLE ItemLinkRemark (
    ItemLinkId int NOT NULL,
    Remarks varchar(500) NULL
)
