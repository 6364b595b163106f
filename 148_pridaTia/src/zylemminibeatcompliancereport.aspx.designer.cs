namespace pridaTia
{
    public partial class SelsalixMiniBeatComplianceReport
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField BeatReportId;
        protected global::System.Web.UI.WebControls.ListBox lstUser;
        protected global::System.Web.UI.WebControls.CheckBox chkIncludeAll;
        protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
        protected global::System.Web.UI.WebControls.TextBox txtAreaName;
        protected global::System.Web.UI.WebControls.TextBox txtFromDate;
        protected global::AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::AjaxControlToolkit.CalendarExtender txtToDate_CalendarExtender;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.ImageButton btnExport;
        protected global::System.Web.UI.WebControls.Button btnExportCSV;
        protected global::System.Web.UI.WebControls.Button btnExportTxt;
        protected global::System.Web.UI.WebControls.Button lnkBtnFavoutrite;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl idBeatReport;
        protected global::System.Web.UI.WebControls.Label lblReport;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.HtmlControls.HtmlForm frmBeatReport;
    }
}
