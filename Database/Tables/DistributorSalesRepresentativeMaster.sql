-- A distributor's sales representatives (DBSR): each is a user of type 9 (UserDetails and the distributor
-- details add them; DistributorDBSRLinking lists them by the user's name).
CREATE TABLE DistributorSalesRepresentativeMaster (
    Id int NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NOT NULL,
    UserId varchar(15) NULL,
    IsActive bit NULL,
    CreatedById varchar(15) NULL,
    CreatedDateTime datetime NULL,
    EditedById varchar(15) NULL,
    EditedDateTime datetime NULL
)
