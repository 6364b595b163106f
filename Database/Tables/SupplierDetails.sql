-- A supplier's groups (GroupId 'AREA': the area it is in, SubGroupId).
CREATE TABLE SupplierDetails (
    SupplierId varchar(15) NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL
)
