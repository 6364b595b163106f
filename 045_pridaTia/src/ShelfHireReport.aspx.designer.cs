namespace pridaTia
{
    public partial class ShelfHireReport
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField ShelfHireReportId;
        protected global::System.Web.UI.WebControls.ListBox lstRegion;
        protected global::System.Web.UI.WebControls.ListBox lstState;
        protected global::System.Web.UI.WebControls.ListBox lstUser;
        protected global::System.Web.UI.WebControls.TextBox txtFromDate;
        protected global::AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::AjaxControlToolkit.CalendarExtender txttoDate_CalendarExtender;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.ImageButton btnExport;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.Label lblReport;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl idShelfHireReport;
        protected global::System.Web.UI.HtmlControls.HtmlForm frmShelfHireReport;
    }
}
