-- Within a template's import, the column of a table (RefrenceTable.ReferenceColumn) that takes the new id or value
-- of another table of the same row (BaseTable.BaseTableColumn).
CREATE TABLE SelsalixMasterRelation (
    TemplateId int NULL,
    BaseTable varchar(100) NULL,
    BaseTableColumn varchar(100) NULL,
    RefrenceTable varchar(100) NULL,
    ReferenceColumn varchar(100) NULL
)
