-- The dates up to which each distributor's transactions are posted to the history tables (HistoricalDataPosting).
CREATE TABLE HistoricalCutOffDate (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    CutOffDate datetime NULL,
    IsPhysical bit NULL,
    UserId varchar(15) NULL,
    PostedOn datetime NULL
)
