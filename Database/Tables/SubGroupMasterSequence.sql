CREATE TABLE SubGroupMasterSequence (
    SubGroupId varchar(15) NULL,
    DisplayOrder int NULL
)
