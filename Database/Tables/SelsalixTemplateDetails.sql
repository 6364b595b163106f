-- A template's columns in file order (Sequence): the file's column (ColumnName, the third column, which the import
-- reads by position), the table and column it fills (BaseTable, BaseTableColumn), the lookup that turns a name into
-- an id (ReferenceTable, ReferenceColumn, CriteriaClause), its group, the value a blank or hidden column takes, and
-- whether it is the key of an update template (IsPrimary).
CREATE TABLE SelsalixTemplateDetails (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TemplateMasterId int NOT NULL,
    ColumnName varchar(100) NULL,
    ReferenceTable varchar(100) NULL,
    ReferenceColumn varchar(100) NULL,
    GroupId varchar(50) NULL,
    CriteriaClause varchar(1000) NULL,
    Sequence int NULL,
    BaseTable varchar(100) NULL,
    BaseTableColumn varchar(100) NULL,
    DefaultValue varchar(200) NULL,
    Visible bit NULL,
    IsPrimary bit NULL,
    DisplayName varchar(100) NULL,
    TabName varchar(100) NULL,
    IsColumnEditable bit NULL,
    DataValues varchar(1000) NULL
)
