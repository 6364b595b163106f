CREATE TABLE PDistributor (
    DistributorId varchar(15) NOT NULL PRIMARY KEY,
    Distributor varchar(100) NULL,
    AreaId varchar(15) NULL,
    Area varchar(100) NULL,
    UserId varchar(15) NULL
)
