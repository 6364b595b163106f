-- Positional inserts (RouteOutletDetails) fix the order: RouteId, OutletId.
CREATE TABLE RouteOutletMaster (
    RouteId int NOT NULL,
    OutletId varchar(15) NOT NULL
)
