-- The route (RouteMaster's Id) a TSM works on each date (TsmRouteLink.aspx; its positional insert fixes the order).
CREATE TABLE TSMRouteLink (
    TSMId varchar(15) NOT NULL,
    Date datetime NOT NULL,
    RouteId int NULL
)
