-- The batch number of each item of a distributor's sales voucher, entered in SalesAdditionalBatchDetails (the popup
-- of 100's SalesAdditionalDetails) and saved with the voucher's additional details.
CREATE TABLE SalesAdditionalBatchDetails (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    ItemCode varchar(50) NULL,
    BatchNumber varchar(50) NULL
)
