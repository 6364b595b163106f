public partial class SelsalixMiniSalesmanTimeSheet
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.HiddenField SelsalixMiniSalesmanWorkingTimeSheetId;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::AjaxControlToolkit.CalendarExtender txttoDate_CalendarExtender;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.ImageButton btnExport;
    protected global::System.Web.UI.WebControls.Button btnExportCSV;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblReport;
    protected global::System.Web.UI.WebControls.Label myModalLabel;
    protected global::System.Web.UI.WebControls.Label myActivity;
    protected global::System.Web.UI.WebControls.Button btnClose;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idSelsalixMiniSalesmanWorkingTimeSheet;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.HtmlControls.HtmlForm frmSelsalixMiniSalesmanWorkingTimeSheet;
}
