-- The customers that CustomerOnGoogleMap.aspx puts on the map: each with its place (latitude, longitude).
CREATE TABLE CustomerOnGoogleMap (
    CustomerId varchar(15) NOT NULL PRIMARY KEY,
    Party varchar(100) NULL,
    Latitude numeric(18, 8) NULL,
    Longitude numeric(18, 8) NULL
)
