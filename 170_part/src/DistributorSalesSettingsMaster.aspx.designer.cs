#pragma warning disable 1591

public partial class DistributorSalesSettingsMaster {
    protected global::System.Web.UI.WebControls.Label lblName;
    protected global::System.Web.UI.WebControls.TextBox txtName;
    protected global::System.Web.UI.WebControls.DropDownList ddlEntryModuleType;
    protected global::System.Web.UI.WebControls.DropDownList ddlFileType;
    protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Text;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgDistributors;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
