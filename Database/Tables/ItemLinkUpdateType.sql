-- The table type of prImportItemLinkCSV's @Data: the approved item links that ItemLinkAndLogMappingAuto sends (the
-- distributor's item, the company's item it is linked to, the conversion settings, the ItemLink row's Id and its table).
CREATE TYPE ItemLinkUpdateType AS TABLE (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    TargetId varchar(15) NULL,
    QuantityInCase varchar(5) NULL,
    UnitFromVolume varchar(5) NULL,
    DealerEndConversion float NULL,
    UniqueId int NULL,
    TableName varchar(50) NULL
)
