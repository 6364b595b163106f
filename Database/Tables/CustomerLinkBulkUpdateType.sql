-- The table type of PrIMP_BulkUpdate_CustomerLink's @Data: the rows of 205's CustomerLinkCSV file as validated (its
-- template's seven columns: the distributor, its customer code, the company's customer, the group and sub group of an
-- exception link, the link row's Id and its table) and the four columns the page adds.
CREATE TYPE CustomerLinkBulkUpdateType AS TABLE (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    TargetId varchar(15) NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL,
    UniqueId varchar(20) NULL,
    TableName varchar(50) NULL,
    FromDate varchar(20) NULL,
    ToDate varchar(20) NULL,
    Remark varchar(500) NULL,
    IsDelete varchar(5) NULL
)
