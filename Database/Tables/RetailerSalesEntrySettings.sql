-- A retailer's sales entry settings (326's Distributor Sales Entry Online, for a retailer): each column but CustomerId holds a FileTypeMaster Id.
CREATE TABLE RetailerSalesEntrySettings (
    CustomerId varchar(15) NOT NULL,
    ModuleType int NULL,
    FileType int NULL,
    Period int NULL,
    QtyEntered int NULL,
    Unit int NULL,
    Granularity int NULL,
    Display int NULL,
    PurchaseFrom int NULL,
    DisplayScreen int NULL
)
