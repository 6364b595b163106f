-- 271's SmileServiceERPCodeCSV: a distributor's code in the Smile service desk's ERP (its insert lists no columns: these two, in this order).
CREATE TABLE SmileServiceERPCodeMapping (
    DistributorId varchar(15) NOT NULL,
    SmileServiceERPCode varchar(50) NULL
)
