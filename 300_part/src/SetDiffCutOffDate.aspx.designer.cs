public partial class SetDiffCutOffDate
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::UserControl_RedirectToLogin ucId;

    protected global::System.Web.UI.WebControls.DropDownList ddlBranch;

    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;

    protected global::System.Web.UI.WebControls.Button btnUpdate;

    protected global::System.Web.UI.WebControls.Label lblMessage;
}
