-- The transactions that salesmen make in the field, each with its type (CollectionType, its name Visited): the orders
-- they book (SelrarenOrderMaster, type 1), with the customer (EntityId) and the invoice that answered each.
-- 168's SelrarenExceptionReport offers the types and reports on them (prSelrarenExceptionReport).
CREATE VIEW vw_AllOrderBooked
AS
SELECT 1 AS CollectionType, 'Order Booked' AS Visited, Id AS TransactionId, UserId, EntityId,
       CurrentDateTime AS TransactionDate, InvoiceNumber, InvoiceDate
FROM SelrarenOrderMaster
