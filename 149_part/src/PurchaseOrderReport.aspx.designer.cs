public partial class PurchaseOrderReport
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.ListBox cboDistributor;
    protected global::System.Web.UI.WebControls.Label lblProduct;
    protected global::System.Web.UI.WebControls.ListBox cboProduct;
    protected global::System.Web.UI.WebControls.TextBox cboFromDate;
    protected global::System.Web.UI.WebControls.TextBox cboToDate;
    protected global::System.Web.UI.WebControls.DropDownList cboOrderStatus;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnDownloadReport;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid grdPurchaseOrderReport;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
