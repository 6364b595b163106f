-- 230's Template Master (SelsalixTemplateMaster.aspx): the master templates whose name is like @TemplateName (the page
-- passes '%text%'; '' lists them all), by name.
CREATE PROCEDURE prFetchSelsalixTemplateMaster
    @TemplateName varchar(200)
AS
BEGIN
    SET NOCOUNT ON
    SELECT Id, TemplateName, TemplateType, PostedTablename, Visible, IsUpdate
    FROM SelsalixTemplateMaster
    WHERE ISNULL(@TemplateName, '') = '' OR TemplateName LIKE @TemplateName
    ORDER BY TemplateName
END
