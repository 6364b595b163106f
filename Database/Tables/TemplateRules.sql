-- Allowed pairs of values: under rule RuleId, a row whose source control (SourceControlID, "x.GROUP") holds
-- SourceValue may hold TargetValue in the rule's column.
CREATE TABLE TemplateRules (
    RuleId int NULL,
    SourceControlID varchar(100) NULL,
    SourceValue varchar(50) NULL,
    TargetValue varchar(50) NULL
)
