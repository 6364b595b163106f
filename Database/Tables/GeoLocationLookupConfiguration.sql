-- The geo location keys and the lookup fields (comma separated) each one reads; inserted by position (Key, LookUpFields).
CREATE TABLE GeoLocationLookupConfiguration (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Key] varchar(100) NULL,
    LookUpFields varchar(1000) NULL
)
