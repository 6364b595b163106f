-- The users activated in the salesmen's mobile app (IsActiveMobileUser 1): 130's RouteMapView lists only these.
CREATE TABLE MobileAppUserActivation (
    UserId varchar(15) NOT NULL PRIMARY KEY,
    IsActiveMobileUser bit NULL
)
