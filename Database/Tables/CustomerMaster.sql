CREATE TABLE CustomerMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL,
    -- The customer's group firm (GroupFirmMaster), cleared when 127's AddGroupFirmMaster deletes the firm.
    GroupFirmId varchar(15) NULL,
    -- 126's UnknownPartyListExcel makes a customer of an unknown party: its licence, transfer and consignment flags,
    -- the distributor it came from and when it was made.
    LICENCENO varchar(50) NULL,
    Transfer bit NULL,
    OnConsignmentSale bit NULL,
    DefaultDistributorId varchar(15) NULL,
    CreationDate datetime NULL,
    -- 135's ImportCustomerMasterCSV: the contact, export code, visits a month, when last changed, the MDM id and
    -- whether the customer is closed.
    ContactPerson varchar(100) NULL,
    ExportCode varchar(50) NULL,
    VisitFrequency decimal(18,2) NULL,
    LASTEDITDATE datetime NULL,
    MDMID varchar(50) NULL,
    IsClosed bit NULL
)
