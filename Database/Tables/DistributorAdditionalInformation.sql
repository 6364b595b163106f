-- A distributor's login to its own system (client, warehouse, user and password), kept by DistributorDetails'
-- Additional Information popup. The fourth column is written blank by the positional inserts ('') and read by none.
CREATE TABLE DistributorAdditionalInformation (
    DistributorId varchar(15) NOT NULL,
    ClientID varchar(50) NULL,
    WarehouseID varchar(50) NULL,
    WarehouseName varchar(100) NULL,
    UserID varchar(50) NULL,
    Password varchar(50) NULL
)
