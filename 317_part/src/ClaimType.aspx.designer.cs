public partial class ClaimType
{
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.DataGrid grdClaimType;
}
