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
    -- 313's File Import Approval: the inspected file's size ('12KB', or '12KB - 10KB' with the previous one's), its
    -- hash, the last and current month's sales in the database and in the file, whether it is ready for the window
    -- app's import (FlagImport) and when that imported it (312's Distributor Database Compare Report shows the
    -- latest), and who approved or rejected it.
    FileSize varchar(50) NULL,
    HashCode varchar(100) NULL,
    LM_DBSale int NULL,
    CM_DBSale int NULL,
    LM_FileSale int NULL,
    CM_FileSale int NULL,
    FlagImport bit NULL,
    WinAppImportTime datetime NULL,
    UserId varchar(50) NULL
)
