CREATE TABLE CustomerLink (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    LicenceType varchar(50) NULL,
    LicenceNo varchar(50) NULL,
    TargetId varchar(15) NULL,
    PinCode varchar(20) NULL,
    Address varchar(500) NULL,
    IsLinkUpdated bit NULL,
    -- 079's NewLink: when the link was made or last changed, by whom, the target before the change, and the
    -- matcher's pick (targetId_ai) and its suggestions (Top_Suggestions: 'customerid|confidence,...').
    InsertDate datetime NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    HasSales bit NULL,
    UserId varchar(15) NULL,
    LastEditDate datetime NULL,
    OldTargetId varchar(15) NULL,
    targetId_ai varchar(15) NULL,
    Top_Suggestions varchar(max) NULL,
    -- The customer's GST and PAN numbers as the distributor's file gives them (100's customer linking exception template).
    GSTNumber varchar(20) NULL,
    PAN varchar(10) NULL
)
