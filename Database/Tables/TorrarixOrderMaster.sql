-- Orders downloaded from the mobile ordering app's order service (TorrarixUtilities' Download orders), one row an
-- order; the INSERT is positional. ID numbers the rows (the details' MasterId); OrderId is the service's order id.
CREATE TABLE TorrarixOrderMaster (
    ID int IDENTITY(1,1) NOT NULL,
    OrderId bigint NULL,
    OutletId varchar(50) NULL,
    OutletName varchar(200) NULL,
    OutletErpId varchar(50) NULL,
    AreaId varchar(50) NULL,
    AreaName varchar(200) NULL,
    WarehouseName varchar(200) NULL,
    PJPOutlet int NULL,
    Amount decimal(18, 2) NULL,
    ForDate datetime NULL,
    Created datetime NULL,
    OrderStateId varchar(50) NULL,
    OrderStateName varchar(100) NULL,
    UserId varchar(50) NULL,
    UserName varchar(200) NULL,
    Location varchar(200) NULL,
    Comment varchar(500) NULL
)
