-- The table type of prImportCustomerLink's @Data: the approved pairs that CustomerLinkAndLogMappingAuto sends
-- (the distributor's customer, the company's customer it is linked to, and the tick).
CREATE TYPE CustomerLinkApproveType AS TABLE (
    DistributorId varchar(15) NULL,
    CustomerCode varchar(50) NULL,
    TargetId varchar(15) NULL,
    IsChecked int NULL
)
