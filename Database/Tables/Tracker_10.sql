-- The NOC distributors' tracker (tracker 10): a distributor (ECC code, its name and mail) by region, business unit
-- and claim type, with its claim coordinator, sales coordinator, ASM, BM, RSM, NSM and RCM (names, ids, mails).
-- 195's ResendNOCLink imports its rows from its CSV template (the template's columns are these) and lists the
-- distributors edited today; 077's NOC screen and the NOC reports read it.
CREATE TABLE Tracker_10 (
    ID int NULL,
    [ECC code] varchar(200) NULL,
    [BDI JDE Code] varchar(200) NULL,
    [Name of the RDS] varchar(200) NULL,
    [Region] varchar(200) NULL,
    [Business unit] varchar(200) NULL,
    [Registered email id of CP] varchar(200) NULL,
    [Claim Type] varchar(200) NULL,
    [Claim Coordinator] varchar(200) NULL,
    [CC ID] varchar(200) NULL,
    [sales coordinator] varchar(200) NULL,
    [ASM] varchar(200) NULL,
    [ASM ID] varchar(200) NULL,
    [BM] varchar(200) NULL,
    [BM ID] varchar(200) NULL,
    [RSM] varchar(200) NULL,
    [RSM ID] varchar(200) NULL,
    [NSM] varchar(200) NULL,
    [NSM ID] varchar(200) NULL,
    [RCM] varchar(200) NULL,
    [RCM ID] varchar(200) NULL,
    [Claim Coordinator email ID] varchar(200) NULL,
    [sales coordinator email id] varchar(200) NULL,
    [ASM email ID] varchar(200) NULL,
    [BM email ID] varchar(200) NULL,
    [RSM email ID] varchar(200) NULL,
    [NSM email ID] varchar(200) NULL,
    [RCM email ID] varchar(200) NULL,
    CREATIONDATE datetime NULL,
    LASTEDITDATE datetime NULL,
    INSERTEDDATE datetime NULL,
    IsDelete bit NULL
)
