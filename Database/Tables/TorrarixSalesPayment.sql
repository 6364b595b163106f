-- How the sales to send to the order service were paid (cheque or online), by sale (SalesMasterID).
CREATE TABLE TorrarixSalesPayment (
    SalesMasterID int NULL,
    DistInvoiceID varchar(50) NULL,
    ChequeNo varchar(50) NULL,
    ChequeDate datetime NULL,
    ChequeBankName varchar(200) NULL,
    TransactionID varchar(100) NULL,
    Date datetime NULL,
    BankName varchar(200) NULL
)
