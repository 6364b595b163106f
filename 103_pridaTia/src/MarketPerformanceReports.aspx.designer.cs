namespace pridaTia
{
    public partial class MarketPerformanceReports
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField hdnMarketShareReportId;
        protected global::System.Web.UI.WebControls.Button btnMarketSharePerformance;
        protected global::System.Web.UI.WebControls.Button btnVolumePerformance;
        protected global::System.Web.UI.WebControls.Button btnCoveragePerformance;
        protected global::System.Web.UI.WebControls.Button btnWallbayMarketShare;
        protected global::System.Web.UI.WebControls.Button btnLargeGroupMarketInitiative;
        protected global::System.Web.UI.WebControls.Button btnConsolidatedReport;
        protected global::System.Web.UI.WebControls.DropDownList ddlState;
        protected global::System.Web.UI.WebControls.ListBox lstDistributor;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtenderToDate;
        protected global::System.Web.UI.WebControls.ListBox lstCustomerClass;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCustomerClass;
        protected global::System.Web.UI.WebControls.ListBox lstOctroizone;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOctroizone;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btReset;
        protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divControlFilter;
        protected global::System.Web.UI.WebControls.Label lblTable;
        protected global::System.Web.UI.HtmlControls.HtmlForm frmMarketPerformanceReports;
    }
}
