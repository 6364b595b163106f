-- The collection types of SelrarenOrderBooked, by the names prOrderBookingReport reads; 2 (Day Wise) takes one date.
INSERT INTO SelrarenPlusCollectionType (Id, [Type]) VALUES (1, 'Order Wise')
INSERT INTO SelrarenPlusCollectionType (Id, [Type]) VALUES (2, 'Day Wise')
INSERT INTO SelrarenPlusCollectionType (Id, [Type]) VALUES (3, 'Item Wise')
