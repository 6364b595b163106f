public partial class _ReportIssue
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlType;
    protected global::System.Web.UI.WebControls.TextBox txtIssue;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.TextBox txtRName;
    protected global::System.Web.UI.WebControls.TextBox txtEmailId;
    protected global::System.Web.UI.WebControls.TextBox txtPhno;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.WebControls.Label lblConfirm;
}
