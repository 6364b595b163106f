-- The outlets as the mobile ordering app (Torrarix) knows them: the customer and the area code it has there.
CREATE TABLE Outlets (
    CustomerId varchar(15) NULL,
    TorrarixAreaID varchar(50) NULL
)
