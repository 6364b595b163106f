-- An asset's purchase: its vendor (AssetVendorMaster), date, invoice, value and where it was bought.
CREATE TABLE AssetTransaction (
    AssetID varchar(15) NULL,
    VendorID varchar(15) NULL,
    PurchasedDate datetime NULL,
    InvoiceNo varchar(50) NULL,
    PurchasedValue numeric(18, 2) NULL,
    PurchasedLocation varchar(200) NULL
)
