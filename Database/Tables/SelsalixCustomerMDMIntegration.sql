-- The link of a customer (PCustomer) to its master data record (MDMCustomer).
CREATE TABLE SelsalixCustomerMDMIntegration (
    CustomerId varchar(15) NOT NULL,
    MDMID varchar(50) NOT NULL
)
