CREATE TABLE UserMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    Address varchar(500) NULL,
    Pin varchar(20) NULL,
    Telephone varchar(50) NULL,
    Fax varchar(50) NULL,
    Login varchar(50) NULL,
    Password varchar(50) NULL,
    Type int NULL,
    EmailId varchar(200) NULL,
    BranchId varchar(15) NULL,
    LoginStatus bit NULL,
    AreaId varchar(15) NULL,
    ERPCode varchar(50) NULL,
    LoginDateTime datetime NULL,
    -- 164's OrganizationTree.Add (242's, 170's and 166's Add New User) leaves it out: a user added is active.
    IsActive bit NULL DEFAULT 1,
    LASTEDITDATE datetime NULL,
    -- SupplierDetails (104): the supplier's GST number.
    GSTNumber varchar(50) NULL,
    -- 226's DistributorDetails: who made, changed or deleted the user and when (its distributor's salesman, DBSR, takes them).
    CreatedBy varchar(100) NULL,
    CreatedDate datetime NULL,
    EditedBy varchar(100) NULL,
    DeletedBy varchar(100) NULL,
    DeletedDate datetime NULL,
    DeleteFlag varchar(10) NULL
)
