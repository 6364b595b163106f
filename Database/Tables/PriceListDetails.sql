-- RatePerUnit and one numeric(18,2) column for each rate that the PriceListRate setting names.
CREATE TABLE PriceListDetails (
    PriceListID int NOT NULL,
    ItemID varchar(15) NOT NULL,
    RatePerUnit numeric(18,2) NULL,
    MRP numeric(18,2) NULL
)
