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
    Area varchar(100) NULL,
    LICENCETYPE varchar(50) NULL,
    LICENCENO varchar(50) NULL,
    AreaId varchar(15) NULL,
    UserId varchar(15) NULL,
    DefaultDistributorId varchar(15) NULL,
    IsActive bit NULL,
    Transfer bit NULL
)
