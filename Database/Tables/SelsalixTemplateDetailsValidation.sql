-- The checks on a template column, read by position in this order: compulsory, duplicate, 0/1, id exists, message,
-- numeric, width ("min,max" or a max) and the template rule (TemplateRules.RuleId) its value must follow.
CREATE TABLE SelsalixTemplateDetailsValidation (
    TemplateDetailsId int NOT NULL,
    IsCompulsory bit NULL,
    IsDuplicate bit NULL,
    IsBit bit NULL,
    IsIDValidation bit NULL,
    ValidationMessage varchar(500) NULL,
    IsNumericValidation bit NULL,
    ColumnWidth varchar(20) NULL,
    RuleId int NULL
)
