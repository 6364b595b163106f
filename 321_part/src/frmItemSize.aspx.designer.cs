public partial class frmItemSize
{
    protected global::System.Web.UI.WebControls.TextBox txtName;
    protected global::System.Web.UI.WebControls.TextBox txtAlias;
    protected global::System.Web.UI.WebControls.Button btnSearch;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Text;
    protected global::System.Web.UI.WebControls.Button btnSequence;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.WebControls.DataGrid grdItemSize;
}
