-- The area each client (ClientMaster) belongs to.
CREATE TABLE ClientAreaMapping (
    ClientId int NOT NULL,
    AreaId varchar(15) NULL
)
