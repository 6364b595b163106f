-- Each distributor's import settings: whether its files are imported as differentials, and from which date.
CREATE TABLE DistributorFileTypeSettings (
    DistributorId varchar(15) NOT NULL,
    IsDifferentialImport bit NULL,
    DiffCutOffDate datetime NULL,
    -- Its files' type (FileTypeMaster's Id: CSV, Text …) and the date format of their dates (a .NET format, dd/MM/yyyy).
    FileType int NULL,
    DateFormat varchar(20) NULL
)
