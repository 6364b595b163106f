-- The order of a classification's values (SubGroupMaster rows of the group Classification), per client
-- (ClientID null on a single-client install).
CREATE TABLE ClassificationSequence (
    ClientID varchar(15) NULL,
    Classification varchar(50) NOT NULL,
    ClassificationID varchar(15) NOT NULL,
    Sequence int NULL
)
