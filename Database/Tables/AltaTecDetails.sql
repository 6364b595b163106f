-- Where an import template's columns go (126's UnknownPartyListExcel: template 8 the unknown parties, 1003 the unknown
-- items): the sheet's column (ColumnName), the table and column it is written to, the table and column its ids come
-- from, and whether it is one of the columns that find the distributor's link (IsDuplicate). A PCustomer row whose
-- ColumnName ends in Alias names the alias column that a SUBGROUPMASTER id column's alias is written to.
CREATE TABLE AltaTecDetails (
    TemplateMasterId int NOT NULL,
    ColumnName varchar(100) NOT NULL,
    BaseTable varchar(100) NULL,
    BaseColumn varchar(100) NULL,
    ReferenceTable varchar(100) NULL,
    ReferenceColumn varchar(100) NULL,
    IsDuplicate bit NULL
)
