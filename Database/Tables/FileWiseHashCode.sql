-- The files imported for each distributor, with when the latest was imported.
CREATE TABLE FileWiseHashCode (
    DistributorId varchar(15) NULL,
    LastImportDate datetime NULL,
    -- The file, its type (IN) and the dates it held, and whether it was approved: 116's OnlineEntry records a day's
    -- keyed-in sales as the distributor's sales file of that day.
    FileName varchar(200) NULL,
    FileType varchar(10) NULL,
    MinDate datetime NULL,
    MaxDate datetime NULL,
    Approved bit NULL,
    Rejected bit NULL,
    -- Whether the sales file (IN) held a range of dates: 262's Distributor Settings Details shows the latest's.
    IsDateRange bit NULL,
    -- When the Windows importer took the file in (312's Distributor Database Compare Report shows the latest).
    WinAppImportTime datetime NULL
)
