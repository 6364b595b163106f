-- Each customer's id in the master data management system (MDMID): 116's OnlineEntry writes it with each sale.
CREATE TABLE ZYLEMCUSTOMERMDMINTEGRATION (
    CustomerID varchar(15) NOT NULL,
    MDMID varchar(50) NULL,
    -- 211's CustomerDetails sets it (getdate()) when it writes a new customer's MDM id.
    MDMLASTEDITDATE datetime NULL
)
