-- Each link (CustomerLink or CustomerLog row) as it was before 079's NewLink changed or removed it.
CREATE TABLE CustomerLinkHistory (
    LinkTableId int NULL,
    TargetId varchar(15) NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL,
    TableName varchar(20) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    InsertDate datetime NULL
)
