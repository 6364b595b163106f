public partial class SupplierwiseStocknSalesReport
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.CheckBox chkAllDistributor;
    protected global::System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected global::System.Web.UI.WebControls.Label lbldist;
    protected global::System.Web.UI.WebControls.TextBox txt_Distributor;
    protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::System.Web.UI.WebControls.Button btnAddCriteria;
    protected global::System.Web.UI.WebControls.Button btnRemoveCriteria;
    protected global::System.Web.UI.WebControls.ListBox lstGroup;
    protected global::System.Web.UI.WebControls.Label lblFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.Label lblTodate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected global::System.Web.UI.WebControls.Label lblUOM;
    protected global::System.Web.UI.WebControls.DropDownList ddlUOM;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgStockNSales;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
