CREATE TABLE DistributorMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Alias varchar(100) NULL,
    ContactPerson varchar(100) NULL,
    UserId varchar(15) NULL,
    TransferCode varchar(50) NULL,
    ExportCode varchar(50) NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    UPCFromTextFile bit NULL DEFAULT 0,
    UnitFromVolume bit NULL DEFAULT 0,
    StockNorm varchar(20) NULL,
    IsValidated bit NULL,
    ValidatedFromDate datetime NULL,
    LASTEDITDATE datetime NULL,
    SignOffDatetime datetime NULL,
    MDMID varchar(50) NULL,
    -- 226's DistributorDetails: a closed distributor, its reporting ERP code, its unknown salesman (DBSR) and supplier.
    IsClosed bit NULL DEFAULT 0,
    ReportingERPCode varchar(50) NULL,
    UNKDBSRID varchar(15) NULL,
    UNKSupplierId varchar(15) NULL,
    -- The distributor's unknown customer and item, which 226's DistributorDetails (and 084's and 099's template
    -- imports) write under these names (DistributorClass, which no built page calls, puts them in CustomerId, ItemId);
    -- '' where a distributor has none, so that NOT IN lists stay true.
    UnkCustomerId varchar(15) NOT NULL DEFAULT '',
    UnkItemId varchar(15) NOT NULL DEFAULT ''
)
