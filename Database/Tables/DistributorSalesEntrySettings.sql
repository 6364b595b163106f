-- A distributor's sales entry settings: each column but DistributorId holds a FileTypeMaster Id.
CREATE TABLE DistributorSalesEntrySettings (
    DistributorId varchar(15) NOT NULL,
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
