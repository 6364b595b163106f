-- A route's area links as they were, kept when they are taken off the route (RouteDetails).
CREATE TABLE RouteAreaMappingHistory (
    RouteMasterID int NOT NULL,
    RouteAreaID varchar(15) NOT NULL,
    InsertedBy varchar(15) NULL,
    FromDate datetime NULL,
    DeletedOn datetime NULL
)
