-- The octroi rate (per cent of the value) reimbursed in each octroi zone (SUBGROUPMASTER, GroupId 'OCTROIZONE').
CREATE TABLE OctroiZoneRate (
    OctroiZoneId varchar(15) NOT NULL,
    Rate decimal(18,2) NULL
)
