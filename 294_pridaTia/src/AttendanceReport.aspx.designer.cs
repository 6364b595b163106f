namespace pridaTia
{
    public partial class AttendanceReport
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.HtmlControls.HtmlForm frmAttendanceReport;
        protected global::System.Web.UI.WebControls.HiddenField AttendanceReportId;
        protected global::System.Web.UI.WebControls.TextBox txtFromDate;
        protected global::System.Web.UI.WebControls.ListBox lstUser;
        protected global::System.Web.UI.WebControls.CheckBox chkIncludeAll;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.Button btnExport;
        protected global::System.Web.UI.WebControls.Button btnExportCSV;
        protected global::System.Web.UI.WebControls.Button btnExportTxt;
        protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.Label lblCriteria;
        protected global::System.Web.UI.WebControls.Label lblReport;
    }
}
