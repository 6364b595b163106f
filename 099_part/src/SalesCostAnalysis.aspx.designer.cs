public partial class SalesCostAnalysis
{
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.TextBox txtAbsPer;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
