-- A target's periods.
CREATE TABLE TargetDetails (
    TargetMasterId varchar(15) NOT NULL,
    FromDate datetime NULL,
    ToDate datetime NULL
)
