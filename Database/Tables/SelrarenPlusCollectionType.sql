-- The collection types that SelrarenOrderBooked offers (its Id is handed to prOrderBookingReport; 2 asks for one date).
CREATE TABLE SelrarenPlusCollectionType (
    Id int NOT NULL,
    [Type] varchar(50) NULL
)
