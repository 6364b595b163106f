-- Each time a distributor's importing is disabled or enabled again, with the remark given and who did it (262's
-- Distributor Settings Details shows the last remark).
CREATE TABLE DistributorImportingDisable_Log (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId int NULL,
    DisableStatus bit NULL,
    Remark varchar(500) NULL,
    ActionBy bigint NULL,
    InsertedDateTime datetime NULL
)
