CREATE TABLE ERPProductMapping (
    ProductId varchar(15) NOT NULL,
    ERPStateCode varchar(50) NOT NULL,
    ERPProductCode varchar(50) NULL
)
