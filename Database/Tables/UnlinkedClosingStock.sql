-- Distributors' closing stock lines as AltaTec's import reads them from a received closing stock file (CL_<id>_…, the CSV
-- layout that 286's Import All splits a waiting file into), before prPostItemClosingStock posts them to ClosingStock. The
-- import loads them by position (SqlBulkCopy): the distributor, the file's columns (its item code, the date dd/MMM/yyyy,
-- the stock, in transit, trucks waiting, inter depot transfer, and FORMAT2's further columns, 0 in a FORMAT1 file) and
-- the day of the import.
CREATE TABLE UnlinkedClosingStock (
    DistributorId varchar(15) NULL,
    Code varchar(50) NULL,
    ClosingAsOnDate varchar(11) NULL,
    ClosingStock numeric(18,3) NULL,
    StockInTransit numeric(18,3) NULL,
    TrucksWaiting numeric(18,3) NULL,
    InterDepotTransfer numeric(18,3) NULL,
    Demand numeric(18,3) NULL,
    PendingIndent numeric(18,3) NULL,
    UnloadedTruckInfo numeric(18,3) NULL,
    NetEligibility numeric(18,3) NULL,
    NetEligibilityPercent numeric(18,3) NULL,
    BillNo varchar(50) NULL,
    LastEditDate datetime NULL
)
