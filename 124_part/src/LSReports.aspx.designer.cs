public partial class LSReports
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.HiddenField LSReportId;
    protected global::System.Web.UI.WebControls.Button btnDumpReport;
    protected global::System.Web.UI.WebControls.Button btnStockAndSalesReport;
    protected global::System.Web.UI.WebControls.Button btnHeatMapReport;
    protected global::System.Web.UI.WebControls.Button btnDSRvsDealerPurchaseReport;
    protected global::System.Web.UI.WebControls.ListBox lstRegion;
    protected global::System.Web.UI.WebControls.ListBox lstMajor;
    protected global::System.Web.UI.WebControls.ListBox lstMinor;
    protected global::System.Web.UI.WebControls.ListBox lstDealer;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::AjaxControlToolkit.CalendarExtender txttoDate_CalendarExtender;
    protected global::System.Web.UI.WebControls.RadioButtonList rbnType;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.ImageButton btnExport;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblCriteria;
    protected global::System.Web.UI.WebControls.Label lblReport;
    protected global::System.Web.UI.WebControls.GridView dgLSReport;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idLSReports;
    protected global::System.Web.UI.HtmlControls.HtmlForm frmLSReports;
}
