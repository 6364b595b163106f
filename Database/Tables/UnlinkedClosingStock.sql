-- Distributors' closing stock lines as AltaTec's import reads them from a received closing stock file (CL_<id>_…),
-- before prPostItemClosingStock posts them to ClosingStock. The import loads them by position (SqlBulkCopy): the
-- distributor, its item code, the stock, the date as the file gives it (dd/MM/yyyy) and the day of the import.
CREATE TABLE UnlinkedClosingStock (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    ClosingStock numeric(18,3) NULL,
    ClosingAsOnDate varchar(10) NULL,
    InsertDate datetime NULL
)
