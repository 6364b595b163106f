public partial class DepotStockReport
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Label lblHeading;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Label lblStockOnDate;
    protected global::System.Web.UI.WebControls.TextBox lblAsOnDt;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
