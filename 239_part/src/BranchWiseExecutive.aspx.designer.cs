public partial class BranchWiseExecutive
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.HiddenField hdnFieldIsAll;
    protected global::System.Web.UI.WebControls.GridView dgAllExecutives;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
}
