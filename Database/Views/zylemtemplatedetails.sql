-- The templates' columns under the name that parts of the program still use for SelsalixTemplateDetails.
CREATE VIEW zylemtemplatedetails
AS
SELECT Id, TemplateMasterId, ColumnName, ReferenceTable, ReferenceColumn, GroupId, CriteriaClause, Sequence,
       BaseTable, BaseTableColumn, DefaultValue, Visible, IsPrimary
FROM SelsalixTemplateDetails
