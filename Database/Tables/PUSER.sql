-- The users (executives) as the reports list them.
CREATE TABLE PUSER (
    UserId varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    IsActive bit NULL,
    AreaId varchar(15) NULL,
    Type int NULL,
    BranchId varchar(15) NULL,
    Branch varchar(100) NULL,
    parentIdList varchar(500) NULL, -- the user's id and its parents' up the tree, comma separated (the parent at 17, 15 long: 278's AssetApprovalSystem)
    -- The user's alert numbers, one column an AlertType of SubGroupMaster (its Alias), that 301's UserAlertDetails writes.
    SMS varchar(10) NULL,
    TELEGRAM varchar(200) NULL
)
