-- Who may take each step of an approval process (ProcessFlowDetails): ApprovalGroupType SALESMAN (the users of
-- PUSER, narrowed by WhereClause), PARENT (the parent, in PUSER's parentIdList, of the user of the step before) or
-- USER (the users whose ids, as numbers, ApprovalGroupTYpeByID lists, comma separated).
CREATE TABLE ProcessApprovalUsers (
    ID int NOT NULL PRIMARY KEY,
    ProcessFlowDetailsId int NULL,
    ApprovalGroupType varchar(20) NULL,
    ApprovalGroupTYpeByID varchar(500) NULL,
    WhereClause varchar(500) NULL
)
