CREATE TABLE TemplateDetails (
    TemplateMasterId int NOT NULL,
    ColumnName varchar(200) NOT NULL,
    ColumnNameAlias varchar(100) NOT NULL,
    Sequence int NULL,
    -- 126's UnknownPartyListExcel: how a template's column is exported and checked. IsCombo: a drop-down whose choices
    -- TableClause's query gives (name, id; '' for a quote, @userid, @DistArea and @UserAreaId filled in), its id going
    -- to the column that Names names; IsEditable: the user fills it in; IsOptional 'false': it must be filled in; IsExist:
    -- the party must be one of the distributor's unknown parties; IsNumber: a number; ColumnId: the id column of a
    -- drop-down, whose empty cell marks the drop-down's column; DivisionId, HiddenColumns: columns it goes with.
    IsCombo bit NULL,
    TableClause varchar(max) NULL,
    IsEditable bit NULL,
    Names varchar(100) NULL,
    IsOptional bit NULL,
    HiddenColumns varchar(200) NULL,
    DivisionId varchar(100) NULL,
    ColumnId varchar(100) NULL,
    IsExist bit NULL,
    IsNumber bit NULL,
    -- 286's CustomerMasterCSV: the workbook's column must be filled in (and not 'unknown'); with IsExist, its value must be
    -- in the table and column that ColumnName names as Table.Column (SubGroupMaster.GroupId, AreaLevelMaster's city level).
    IsMandatory bit NULL
)
