-- The octroi rate (per cent of the value) reimbursed in each octroi zone (SUBGROUPMASTER, GroupId 'OCTROIZONE'): a whole
-- number, as Octroi Zone Rate reads the rate it shows back (Convert.ToInt32).
CREATE TABLE OctroiZoneRate (
    OctroiZoneId varchar(15) NOT NULL,
    Rate int NULL
)
