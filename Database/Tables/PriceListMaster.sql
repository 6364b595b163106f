CREATE TABLE PriceListMaster (
    ID int NOT NULL PRIMARY KEY,
    PriceListDescription varchar(100) NULL,
    Applicability varchar(10) NULL,
    Sequence int NULL,
    SupportingDocuments varchar(max) NULL,
    Remarks varchar(max) NULL
)
