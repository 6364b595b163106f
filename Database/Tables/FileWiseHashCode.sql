-- The files imported for each distributor, with when the latest was imported.
CREATE TABLE FileWiseHashCode (
    DistributorId varchar(15) NULL,
    LastImportDate datetime NULL
)
