-- The company's suppliers (the master that supplier codes are linked to).
CREATE TABLE PSupplier (
    SupplierId varchar(15) NOT NULL PRIMARY KEY,
    Supplier varchar(200) NULL,
    Area varchar(100) NULL,
    AreaId varchar(15) NULL
)
