public partial class DistributorSettingsMaster
{
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.DropDownList ddlBranch;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlEntryModuleType;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected System.Web.UI.WebControls.DataGrid dgDistributors;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
