-- Each distributor's import settings: whether its files are imported as differentials, and from which date.
CREATE TABLE DistributorFileTypeSettings (
    DistributorId varchar(15) NOT NULL,
    IsDifferentialImport bit NULL,
    DiffCutOffDate datetime NULL,
    -- Its files' type (FileTypeMaster's Id: CSV, Text …) and the date format of their dates (a .NET format, dd/MM/yyyy).
    FileType int NULL,
    DateFormat varchar(20) NULL,
    -- Its sales entry (116's OnlineEntry lists the distributors of ModuleType 1): Period 7 is entered by month, any
    -- other by day; QtyType 11 or 12 with SaleQuantity; and which columns are entered (PARTY … PRICE, 'true'/'false').
    ModuleType int NULL,
    Period int NULL,
    QtyType int NULL,
    SaleQuantity bit NULL,
    FreeQuantity bit NULL,
    Voucher bit NULL,
    Party bit NULL,
    Item bit NULL,
    Brand bit NULL,
    Chalan bit NULL,
    ChalanDate bit NULL,
    Price bit NULL,
    -- The files it sends, in order (192's Distributor Settings Master lists it): 262's Distributor Settings Details writes
    -- their codes, PR,AD,IN … (NamingConvension 1) or PRODUCT,RETAILER,SALE … (2), and how many (NoOfFiles).
    FileSequence varchar(200) NULL,
    -- 262's Distributor Settings Details: the files' extension (FileTypeMaster's FileExtension group), which date the
    -- period goes by, the file receive alerts, the import file format (IMP_FileFormatMaster), importing disabled, and
    -- the auto link formulas (IMP_AutoLinkFormula, 0 for none).
    FileExtension int NULL,
    NamingConvension varchar(10) NULL,
    NoOfFiles int NULL,
    DatePeriodKey varchar(50) NULL,
    Voucherdate bit NULL,
    FileReceive bit NULL,
    FileNotReceive bit NULL,
    IsNotForIssueCreation bit NULL,
    FileFormatId int NULL,
    DisableImporting bit NULL,
    ItemAutoLinkFormulaId int NULL,
    CustomerAutoLinkFormulaId int NULL,
    SupplierAutoLinkFormulaId int NULL
)
