-- An item link (ItemLink or DATEITEMLINK row LinkTableId) as it stood before 163's NewItemLink deleted it.
CREATE TABLE ItemLinkHistory (
    LinkTableId int NULL,
    TargetId varchar(15) NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL,
    TableName varchar(20) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    InsertDate datetime NULL
)
