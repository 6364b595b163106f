-- The company's suppliers (the master that supplier codes are linked to).
CREATE TABLE PSupplier (
    SupplierId varchar(15) NOT NULL PRIMARY KEY,
    Supplier varchar(200) NULL,
    Area varchar(100) NULL,
    AreaId varchar(15) NULL,
    -- SupplierDetails (104) writes the supplier's user, alias, contact and ERP code, and its groups' names, ids and aliases.
    UserId varchar(15) NULL,
    SupplierAlias varchar(100) NULL,
    ContactPerson varchar(100) NULL,
    IsActive bit NULL,
    ERPCode varchar(50) NULL,
    AreaAlias varchar(200) NULL,
    Branch varchar(200) NULL,
    BranchId varchar(15) NULL,
    BranchAlias varchar(200) NULL,
    SupplierClass varchar(200) NULL,
    SupplierClassId varchar(15) NULL,
    SupplierClassAlias varchar(200) NULL,
    SupplierGroup varchar(200) NULL,
    SupplierGroupId varchar(15) NULL,
    SupplierGroupAlias varchar(200) NULL,
    SupplierType varchar(200) NULL,
    SupplierTypeId varchar(15) NULL,
    SupplierTypeAlias varchar(200) NULL
)
