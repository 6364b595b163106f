CREATE TABLE DistributorMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Alias varchar(100) NULL,
    ContactPerson varchar(100) NULL,
    UserId varchar(15) NULL,
    TransferCode varchar(50) NULL,
    ExportCode varchar(50) NULL,
    CustomerId varchar(15) NULL,
    ItemId varchar(15) NULL,
    UPCFromTextFile varchar(10) NULL,
    UnitFromVolume varchar(10) NULL,
    StockNorm varchar(20) NULL,
    IsValidated bit NULL,
    ValidatedFromDate datetime NULL,
    LASTEDITDATE datetime NULL,
    SignOffDatetime datetime NULL,
    MDMID varchar(50) NULL,
    -- 226's DistributorDetails: a closed distributor, its reporting ERP code, its unknown salesman (DBSR) and supplier.
    IsClosed bit NULL,
    ReportingERPCode varchar(50) NULL,
    UNKDBSRID varchar(15) NULL,
    UNKSupplierId varchar(15) NULL,
    -- The distributor's unknown customer and item (CustomerId, ItemId: DistributorClass saves them there) under
    -- the names the screens read; '' where a distributor has none, so that NOT IN lists stay true.
    UnkCustomerId AS ISNULL(CustomerId, ''),
    UnkItemId AS ISNULL(ItemId, '')
)
