CREATE TABLE PDistributor (
    DistributorId varchar(15) NOT NULL PRIMARY KEY,
    Distributor varchar(200) NULL,
    ERPCode varchar(50) NULL,
    UserId varchar(15) NULL,
    AreaId varchar(15) NULL,
    BranchId varchar(15) NULL,
    IsActive bit NULL,
    Area varchar(100) NULL,
    -- The distributor's item for its unknown (unlinked) items; '' when it has none: the item lists leave these
    -- out with NOT IN (select UnkItemId from PDistributor), which a NULL would make empty.
    UnkItemId varchar(15) NULL DEFAULT '',
    Branch varchar(100) NULL,
    DistributorTypeId varchar(15) NULL,
    DistributorType varchar(100) NULL,
    DistributorGroupId varchar(15) NULL,
    DistributorGroup varchar(100) NULL,
    -- The distributor's place at the state level (the 'pdistributorstate' setting's level: Region), as AreaLevelMaster's.
    RegionId varchar(15) NULL,
    District varchar(100) NULL,
    -- The distributor's default stock norm (DistributorReOrderLevel.aspx proposes it).
    StockNorm numeric(18,2) NULL,
    StateId varchar(15) NULL,
    State varchar(100) NULL,
    Region varchar(100) NULL,
    -- The distributor's unknown customer, that an unlinked customer of its is linked to (079's NewLink Delete).
    UnkCustomerId varchar(15) NULL,
    -- The distributor's unknown supplier, that a removed supplier link of its is linked back to (219's NewSuppLink Delete).
    UnkSupplierId varchar(15) NULL,
    -- The date of the distributor's latest invoice (116's OnlineEntry moves it on).
    LastInvoiceDate datetime NULL,
    -- The distributor's short name (126's DistributorAllocation lists the distributors by it).
    DistributorAlias varchar(200) NULL,
    -- 163's NewItemLink: the distributor's quantities come as volume (UnitFromVolume) or in cases from its text file (UPCFromTextFile).
    UnitFromVolume bit NULL DEFAULT 0,
    UPCFromTextFile bit NULL DEFAULT 0,
    -- 170's Distributor Sales Settings Master orders its list by it.
    Id int NULL,
    -- 226's DistributorDetails: the distributor's reporting ERP code (its own where none is given).
    ReportingERPCode varchar(50) NULL,
    -- 271's DistributorSignOff: the day (dd-Mon-yyyy) and time (hh:mm:ss) of the distributor's sign off, as text.
    SignOffDate varchar(20) NULL,
    SignOffTime varchar(10) NULL,
    -- The user's alert numbers, one column an AlertType of SubGroupMaster (its Alias), that 301's UserAlertDetails writes.
    SMS varchar(10) NULL,
    TELEGRAM varchar(200) NULL,
    -- 302's Stock Sale Report: the distributor's zone (its Region list) and sub-zone (its State list), AreaLevelMaster's.
    ZoneId varchar(15) NULL,
    SubZoneId varchar(15) NULL
)
