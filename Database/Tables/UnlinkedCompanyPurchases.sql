-- Company purchase lines whose item code is not linked to an item yet.
CREATE TABLE UnlinkedCompanyPurchases (
    ItemCode varchar(50) NULL,
    ItemName varchar(200) NULL,
    ERPCode varchar(50) NULL,
    SupplierCode varchar(50) NULL
)
