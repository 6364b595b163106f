public partial class LSAuditLogReport
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.Label lblToDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected global::System.Web.UI.WebControls.Label lblRegion;
    protected global::System.Web.UI.WebControls.ListBox lstRegion;
    protected global::System.Web.UI.WebControls.Label lblUser;
    protected global::System.Web.UI.WebControls.ListBox lstUser;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::System.Web.UI.WebControls.HiddenField LSAuditLogReportId;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblCriteria;
    protected global::System.Web.UI.WebControls.Label lblReport;
}
