public partial class PurchaseOrderSchemeListing
{
    protected global::System.Web.UI.WebControls.TextBox txtSchemeName;
    protected global::System.Web.UI.WebControls.TextBox cboFromDate;
    protected global::System.Web.UI.WebControls.TextBox cboToDate;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid schemeDistributors;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
