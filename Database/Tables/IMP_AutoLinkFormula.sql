-- The column combinations by which a distributor's codes are linked automatically, by master (MasterType Item, Customer,
-- CSupplier); 262's Distributor Settings Details chooses one of each for a distributor, preselecting the default.
CREATE TABLE IMP_AutoLinkFormula (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MasterType varchar(20) NULL,
    ColumnCombinationForlinking varchar(200) NULL,
    IsDefault bit NULL
)
