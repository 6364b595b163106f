-- A target's figures: for each entity it is of (EntityId: the distributor, salesman or party) the target between
-- two dates (a month, or the target's whole period).
CREATE TABLE TargetDetails (
    TargetMasterId int NOT NULL,
    EntityId varchar(15) NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    Target numeric(18,3) NULL
)
