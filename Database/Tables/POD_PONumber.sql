-- A customer's purchase order number with a distributor, as 255's PODDetails links it to invoices.
CREATE TABLE POD_PONumber (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    CustomerId varchar(15) NULL,
    PONumber varchar(100) NULL,
    InsertedDate datetime NULL,
    InsertedById varchar(15) NULL
)
