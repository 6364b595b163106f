public partial class SalesDumpAnalysis
{
    protected global::System.Web.UI.WebControls.MultiView mvSales;
    protected global::System.Web.UI.WebControls.Label lblReportTitle;
    protected global::System.Web.UI.WebControls.Label lblControl;
    protected global::System.Web.UI.WebControls.TextBox txtReportDate;
    protected global::System.Web.UI.WebControls.DropDownList ddlActive;
    protected global::System.Web.UI.WebControls.ListBox lstGroup;
    protected global::System.Web.UI.WebControls.ListBox lstRows;
    protected global::System.Web.UI.WebControls.ListBox lstColumnGroup;
    protected global::System.Web.UI.WebControls.ListBox lstColumns;
    protected global::System.Web.UI.WebControls.DropDownList ddlCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlValue;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.ListBox lstCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlValueQty;
    protected global::System.Web.UI.WebControls.DropDownList cmbFormat;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.WebControls.DataGrid dgReport;
}
