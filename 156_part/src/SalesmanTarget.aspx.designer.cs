public partial class SalesmanTarget
{
    protected global::System.Web.UI.WebControls.Label lblSalsman;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesMan;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlType;
    protected global::System.Web.UI.WebControls.Button btGetTarget;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.WebControls.DataGrid dgSalesmanTarget;
    protected global::System.Web.UI.WebControls.GridView grdTotal;
}
