-- Positional inserts (RouteDetails) fix the order after the identity: Name, Alias, Active, InsertDate,
-- InsertedBy, UpdatedOn, UpdatedBy.
CREATE TABLE RouteMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name varchar(100) NULL,
    Alias varchar(50) NULL,
    Active bit NULL,
    InsertDate datetime NULL,
    InsertedBy varchar(15) NULL,
    UpdatedOn datetime NULL,
    UpdatedBy varchar(15) NULL
)
