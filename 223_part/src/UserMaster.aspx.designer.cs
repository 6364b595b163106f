public partial class UserMaster
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Label lblName;
    protected global::System.Web.UI.WebControls.TextBox txtName;
    protected global::System.Web.UI.WebControls.Label lblParent;
    protected global::System.Web.UI.WebControls.DropDownList ddlParent;
    protected global::System.Web.UI.WebControls.Label lblBranch;
    protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
    protected global::System.Web.UI.WebControls.Label lblUserType;
    protected global::System.Web.UI.WebControls.DropDownList ddlUserType;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Text;
    protected global::System.Web.UI.WebControls.DataGrid dgUser;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
