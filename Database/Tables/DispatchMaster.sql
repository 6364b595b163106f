-- A dispatch from a distillery to a distributor (Order.SaveDispatchMaster writes it positionally; 099's OrderDispatched lists it).
CREATE TABLE DispatchMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    OrderPlacedId varchar(15) NULL,
    DistilleryId varchar(15) NULL,
    DistributorId varchar(15) NULL,
    Date datetime NULL,
    Remarks varchar(500) NULL
)
