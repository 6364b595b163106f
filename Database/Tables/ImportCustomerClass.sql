-- A distributor's customers with their classes as 286's ImportCustomerClass reads them from the distributor's workbook
-- (the distributor's id ends the file's name): each class and its id, the id left empty.
CREATE TABLE ImportCustomerClass (
    DISTRIBUTORID varchar(15) NULL,
    CustomerId varchar(15) NULL,
    Name varchar(200) NULL,
    AreaId varchar(15) NULL,
    Area varchar(200) NULL,
    LicenceTypeId varchar(15) NULL,
    LicenceType varchar(200) NULL,
    LicenceNo varchar(100) NULL,
    Sales varchar(50) NULL,
    BeatId varchar(15) NULL,
    Beat varchar(200) NULL,
    DBSRId varchar(15) NULL,
    DBSR varchar(200) NULL,
    CustomerClassId varchar(15) NULL,
    CustomerClass varchar(200) NULL,
    CDOSId varchar(15) NULL,
    CDOS varchar(200) NULL,
    CustomerGroupId varchar(15) NULL,
    CustomerGroup varchar(200) NULL,
    FirmNameId varchar(15) NULL,
    FirmName varchar(200) NULL,
    OctroiZoneId varchar(15) NULL,
    OctroiZone varchar(200) NULL,
    TSMId varchar(15) NULL,
    TSM varchar(200) NULL
)
