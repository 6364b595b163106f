-- As UNLINKEDSALES_DEL, for adjustment files (in UnlinkedOtherTransaction's layout): what
-- prPostLinkedDiffOtherTransaction takes out.
CREATE TABLE UNLINKEDOTHERTRANSACTION_DEL (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    ItemCode varchar(50) NULL,
    Quantity numeric(18,3) NULL
)
