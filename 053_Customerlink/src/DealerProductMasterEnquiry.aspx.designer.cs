public partial class DealerProductMasterEnquiry
{
    protected global::System.Web.UI.WebControls.Label lblDivision;
    protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Label lblItem;
    protected global::System.Web.UI.WebControls.DropDownList ddlitem;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgReport;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
