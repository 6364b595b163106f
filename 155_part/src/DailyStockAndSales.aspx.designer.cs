public partial class DailyStockAndSales
{
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.CheckBoxList ChkBrand;
    protected global::System.Web.UI.WebControls.Label lblItemSize;
    protected global::System.Web.UI.WebControls.ListBox lstItem;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.WebControls.GridView gvReportGrid;
}
