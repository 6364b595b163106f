-- The master templates under the name that parts of the program still use for SelsalixTemplateMaster.
CREATE VIEW zylemtemplatemaster
AS
SELECT Id, TemplateName, TemplateType, Visible, IsUpdate FROM SelsalixTemplateMaster
