-- Sales that came in from the mobile ordering app (Torrarix), by outlet: its outlet id there (OutletID, empty
-- until linked) and the customer (SelsalixOutletID); TorrarixUtilities sends them to its order service and keeps
-- the payment id it answers (InvoiceID, IsUploaded).
CREATE TABLE TorrarixSalesMaster (
    SelsalixOutletID varchar(15) NULL,
    OutletID varchar(50) NULL,
    ID int IDENTITY(1,1) NOT NULL,
    DistributorId varchar(15) NULL,
    TorrarixOrderid varchar(50) NULL,
    DistOrderID varchar(50) NULL,
    InvoiceID varchar(50) NULL,
    DistInvoiceID varchar(50) NULL,
    ForDate datetime NULL,
    DistOutletCode varchar(50) NULL,
    Amount decimal(18, 2) NULL,
    Discount decimal(18, 2) NULL,
    Mode varchar(50) NULL,
    Location varchar(200) NULL,
    VariableDiscount decimal(18, 2) NULL,
    ApplyScheme varchar(10) NULL,
    Status varchar(50) NULL,
    IsUploaded bit NULL
)
