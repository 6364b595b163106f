-- The customers of the master data system (MDM), listed by MDMCustomerList until linked to a customer (SelsalixCustomerMDMIntegration).
CREATE TABLE MDMCustomer (
    ID varchar(50) NOT NULL PRIMARY KEY,
    NAME varchar(200) NULL,
    ADDRESS__C varchar(500) NULL,
    PINCODE__C varchar(20) NULL,
    OUTLET_CONTACT_PERSON__C varchar(200) NULL
)
