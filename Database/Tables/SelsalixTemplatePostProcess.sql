-- Procedures run, in Sequence, after a template's rows are imported.
CREATE TABLE SelsalixTemplatePostProcess (
    TemplateMasterId int NOT NULL,
    Sequence int NULL,
    PostProcessExecutable varchar(200) NULL
)
