-- A distributor's customer code linked, for one group and sub group (GroupId, SubGroupId), to another of the company's
-- customers (TargetId) than its CustomerLink row names: 205's CustomerLinkCSV adds and re-points them.
CREATE TABLE CustomerLinkException (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    LicenceType varchar(50) NULL,
    LicenceNumber varchar(50) NULL,
    PinCode varchar(20) NULL,
    Address varchar(500) NULL,
    TargetId varchar(15) NULL,
    HasSales bit NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    IsLinkUpdated bit NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL
)
