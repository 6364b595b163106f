public partial class OmronStockSalesReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.Label lblregion;
    protected global::System.Web.UI.WebControls.DropDownList ddlregion;
    protected global::System.Web.UI.WebControls.Label lblstate;
    protected global::System.Web.UI.WebControls.DropDownList ddlstate;
    protected global::System.Web.UI.WebControls.Label lblcity;
    protected global::System.Web.UI.WebControls.DropDownList ddlcity;
    protected global::System.Web.UI.WebControls.Label errmsg;
    protected global::System.Web.UI.WebControls.ListBox ddldistributor;
    protected global::System.Web.UI.WebControls.ListBox ddlproduct;
    protected global::System.Web.UI.WebControls.TextBox txtperiod;
    protected global::System.Web.UI.WebControls.Button btnOk;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.DataGrid dgItemGroup;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
