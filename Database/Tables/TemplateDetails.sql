CREATE TABLE TemplateDetails (
    TemplateMasterId int NOT NULL,
    ColumnName varchar(200) NOT NULL,
    ColumnNameAlias varchar(100) NOT NULL,
    Sequence int NULL
)
