-- Which column of MDMCustomer holds each master column (CTYPE 'CUSTOMER'): 211's CustomerDetails fills a new
-- customer from the MDMCustomer row named by ?MDMID=, reading MDMColumnName as MasterColName.
CREATE TABLE MDMColumnMapping (
    MasterColName varchar(100) NULL,
    MDMColumnName varchar(100) NULL,
    CTYPE varchar(50) NULL
)
