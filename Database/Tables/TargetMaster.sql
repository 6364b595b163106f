-- Targets: each of a distribution level (1 primary, 2 secondary, 3 tertiary), set on distributors, salesmen or
-- parties (TargetOf: 1, 2, 3), in a unit (UOMMaster), for a classification (a report control, '' the total) and of a
-- type (SUBGROUPMASTER's TARGETTYPE).
CREATE TABLE TargetMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    Name varchar(200) NULL,
    DistributionLevel varchar(1) NULL,
    Classification varchar(50) NULL,
    TargetOf varchar(15) NULL,
    UOM varchar(15) NULL,
    TargetType varchar(15) NULL
)
