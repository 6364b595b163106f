-- The master templates that Master Template Importing offers: a template imports (IsUpdate 0) or updates (IsUpdate 1)
-- the tables that its SelsalixTemplateDetails columns name; only Visible ones are listed.
CREATE TABLE SelsalixTemplateMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TemplateName varchar(100) NULL,
    TemplateType varchar(50) NULL,
    Visible bit NULL,
    IsUpdate bit NULL,
    PostedTablename varchar(100) NULL
)
