CREATE TABLE PCustomer (
    CustomerId varchar(15) NOT NULL PRIMARY KEY,
    Party varchar(100) NULL,
    PartyHistory varchar(200) NULL,
    FirmName varchar(100) NULL,
    GroupFirmId varchar(15) NULL,
    CustomerGroup varchar(100) NULL,
    CustomerGroupId varchar(15) NULL,
    ERPCode varchar(50) NULL,
    CustomerSegmentId varchar(15) NULL,
    AreaId varchar(15) NULL,
    OctroiZoneId varchar(15) NULL,
    OctroiZone varchar(100) NULL,
    Area varchar(100) NULL,
    RouteId varchar(15) NULL,
    RouteName varchar(100) NULL,
    LICENCETYPE varchar(50) NULL,
    LICENCENO varchar(50) NULL,
    LicenceTypeId varchar(15) NULL,
    Branch varchar(100) NULL,
    BranchId varchar(15) NULL,
    CustomerClass varchar(100) NULL,
    CustomerClassId varchar(15) NULL,
    CustomerClass2 varchar(100) NULL,
    CustomerClass2Id varchar(15) NULL,
    CustomerSegment varchar(100) NULL,
    CustomerSubSegment varchar(100) NULL,
    CustomerSubSegmentId varchar(15) NULL,
    DefaultDistributorId varchar(15) NULL,
    CreationDate datetime NULL,
    IsActive bit NULL,
    UserId varchar(15) NULL,
    CustomerClassAlias varchar(100) NULL,
    CustomerClassSequence varchar(150) NULL,
    CustomerClassAliasSequence varchar(150) NULL,
    Transfer bit NULL,
    -- The outlet's type (SUBGROUPMASTER OUTLETTYPE's id without its zeros), whether it is ON or OFF trade, and whether
    -- it is contracted: the Productivity Dashboard's filters.
    OutletType int NULL,
    OnOff varchar(3) NULL,
    Contracted bit NULL,
    -- The customer's GST and PAN numbers (100's customer linking exception import finds a proposed customer by them).
    GSTNumber varchar(20) NULL,
    PAN varchar(10) NULL,
    -- 126's DuplicateCustomerMapping marks a duplicate customer inactive: its fax names the code that replaces it.
    Fax varchar(50) NULL,
    LASTEDITDATE datetime NULL,
    -- 126's UnknownPartyListExcel: the consignment flag, the licence type's alias and the octroi zone's alias.
    OnConsignmentSale bit NULL,
    LICENCETYPEALIAS varchar(50) NULL,
    OctroiZoneAlias varchar(100) NULL,
    -- 154's ImageGallary: an order's customer, its contact person and address beside the order's pictures.
    ContactPerson varchar(100) NULL,
    Address varchar(500) NULL,
    -- 211's CustomerDetails finds a customer already saved by its name, address, pin and ERP code.
    Pin varchar(20) NULL,
    -- The user's alert numbers, one column an AlertType of SubGroupMaster (its Alias), that 301's UserAlertDetails writes.
    SMS varchar(10) NULL,
    TELEGRAM varchar(200) NULL,
    -- The octroi zone's order written before its name and alias, by 326's OctroiZoneSequence.
    OctroiZoneSequence varchar(150) NULL,
    OctroiZoneAliasSequence varchar(150) NULL,
    -- The segment's alias beside its name (Brands.Edit renames a CUSTOMERSEGMENT row in both).
    CustomerSegmentAlias varchar(100) NULL
)
