-- A distributor's own item code and name (Code, Name) as linked to the company's items (TargetId: PItem's ItemId).
CREATE TABLE ItemLink (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    TargetId varchar(15) NULL,
    BottlePerCase varchar(20) NULL,
    InsertDate datetime NULL DEFAULT getdate(),
    OpeningStock int NULL DEFAULT 0,
    QuantityInCase bit NULL,
    UnitFromVolume bit NULL,
    DealerEndConversion float NULL,
    -- Home's and 324's DashBoard_NewDesign's unknown items: the links with sales on an unknown item (as CustomerLink's).
    HasSales bit NULL,
    -- 163's NewItemLink: whether a user changed the link, who and when.
    IsLinkUpdated bit NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL
)
