public partial class ImportLinking
{
    protected global::System.Web.UI.WebControls.Button btnPostLink;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
