-- The report controls (REPORTCONTROLMASTER.ControlId) that a target can be classified by, and (TargetDetails) the
-- table, name column and id column its entities are read from, with the FROM's condition (CriteriaClause, ending in
-- WHERE or AND; AREAIDKEY and USERIDKEY stand for the user's area and login).
CREATE TABLE TargetClassification (
    ControlId varchar(50) NOT NULL PRIMARY KEY,
    TableName varchar(100) NULL,
    ColumnName varchar(100) NULL,
    ColumnId varchar(100) NULL,
    CriteriaClause varchar(1000) NULL
)
