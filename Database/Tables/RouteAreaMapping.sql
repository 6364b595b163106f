-- The areas a route runs through (RouteDetails).
CREATE TABLE RouteAreaMapping (
    RouteID int NOT NULL,
    RouteAreaID varchar(15) NOT NULL,
    InsertDate datetime NULL,
    InsertedBy varchar(15) NULL
)
