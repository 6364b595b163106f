-- Each customer's id in the master data management system (MDMID): 116's OnlineEntry writes it with each sale.
CREATE TABLE ZYLEMCUSTOMERMDMINTEGRATION (
    CustomerID varchar(15) NOT NULL,
    MDMID varchar(50) NULL
)
