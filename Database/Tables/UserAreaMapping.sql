CREATE TABLE UserAreaMapping (
    UserId varchar(15) NOT NULL,
    UserAreaId varchar(15) NOT NULL,
    ClientId varchar(15) NULL
)
