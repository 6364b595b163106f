-- The table type of PrIMP_BulkUpdate_SupplierLink's @Data: the rows of SupplierLinkCSV's file as read (its template's
-- five columns: the distributor, its supplier code, the company's supplier, the link row's Id and its table) and the
-- six columns the page adds.
CREATE TYPE SupplierLinkBulkUpdateType AS TABLE (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    TargetId varchar(15) NULL,
    UniqueId varchar(20) NULL,
    TableName varchar(50) NULL,
    GroupId varchar(15) NULL,
    SubGroupId varchar(15) NULL,
    FromDate varchar(20) NULL,
    ToDate varchar(20) NULL,
    Remark varchar(500) NULL,
    IsDelete varchar(5) NULL
)
