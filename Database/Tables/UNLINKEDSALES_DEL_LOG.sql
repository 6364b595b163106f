-- Sales lines that a differential import took out of a distributor's invoices (UNLINKEDSALES_DEL), kept with the time
-- they were logged: the change history that Invoice Details' History (prInvoiceInquery @Mode 4) lists.
CREATE TABLE UNLINKEDSALES_DEL_LOG (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    VoucherDate datetime NULL,
    CustomerCode varchar(50) NULL,
    ItemCode varchar(50) NULL,
    SaleQuantity numeric(18,3) NULL,
    FreeQuantity numeric(18,3) NULL,
    LogDate datetime NULL
)
