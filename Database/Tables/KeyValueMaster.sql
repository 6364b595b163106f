-- The output columns a template may offer (157's SelsalixTemplates: one check box a row whose IsApplicable is 'SnS').
CREATE TABLE KeyValueMaster (
    [Key] varchar(50) NOT NULL,
    Value varchar(200) NULL,
    IsApplicable varchar(20) NULL
)
