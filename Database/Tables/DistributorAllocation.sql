-- 126's DistributorAllocation: a distributor's allocation rules, numbered per distributor, each a SQL condition on
-- DISTID, CUSTID and ITEMID (positional INSERT: distributor, serial number, where clause).
CREATE TABLE DistributorAllocation (
    DistributorId varchar(15) NOT NULL,
    SerialNo int NOT NULL,
    WhereClause varchar(max) NULL
)
