namespace pridaTia
{
    public partial class SchemeDefination
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblSchemeArea;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchemeArea;
        protected global::System.Web.UI.WebControls.Label lblSchemeName;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchemeName;
        protected global::System.Web.UI.WebControls.Button btnSchemeDefine;
        protected global::System.Web.UI.WebControls.Button ExportToExcel;
        protected global::System.Web.UI.WebControls.Label lblErrorMessage;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
