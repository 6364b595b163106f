-- The table type of PrIMP_BulkUpdate_ItemLink's @Data: the rows of 151's ItemLinkCSV that passed its checks (the
-- template's eight columns) with the dates, opening quantity, remark and delete flag that the page adds to them.
CREATE TYPE ItemLinkBulkUpdateType AS TABLE (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    TargetId varchar(15) NULL,
    QuantityInCase varchar(5) NULL,
    UnitFromVolume varchar(5) NULL,
    DealerEndConversion float NULL,
    UniqueId int NULL,
    TableName varchar(50) NULL,
    FromDate varchar(20) NULL,
    ToDate varchar(20) NULL,
    OpeningQty decimal(18,3) NULL,
    Remark varchar(200) NULL,
    IsDelete bit NULL
)
