-- AltaTec's import (216_AltaTec, which CLImport.FileImport hands its file imports on to): one row a distributor's file
-- type (and file date, for the transaction types), the hash of the file last imported and whether it is in. Its
-- inserts give eleven values by position: these six, then five nulls in columns that no code names.
CREATE TABLE SPLITFILEINFO (
    DISTRIBUTOR varchar(15) NULL,
    FILETYPE varchar(10) NULL,
    DATE varchar(10) NULL,
    HASHCODE varchar(50) NULL,
    IMPORTFLAG varchar(5) NULL,
    TIMESTAMP varchar(20) NULL,
    Column7 varchar(50) NULL,
    Column8 varchar(50) NULL,
    Column9 varchar(50) NULL,
    Column10 varchar(50) NULL,
    Column11 varchar(50) NULL
)
