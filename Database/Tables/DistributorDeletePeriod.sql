-- Each distributor's last imported transaction file of a type (FileType: SALE, PURCHASE, ADJUSTMENT): the dates it
-- spans, whose unlinked rows its lines replace (prDeleteUnlinkedSales), and whether every line went in.
CREATE TABLE DistributorDeletePeriod (
    DistributorId varchar(15) NOT NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    FileType varchar(50) NULL,
    IsFileComplete bit NULL
)
