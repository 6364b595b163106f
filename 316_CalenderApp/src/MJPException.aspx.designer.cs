public partial class MJPExceptionReport
{
    protected global::System.Web.UI.WebControls.Button btnMJPExceptionListing;
    protected global::System.Web.UI.WebControls.Button btnMJPExceptionSummary;
    protected global::System.Web.UI.WebControls.HiddenField MJPExceptionReportId;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idMJPExceptionReport;
    protected global::System.Web.UI.WebControls.ListBox lstRegion;
    protected global::System.Web.UI.WebControls.ListBox lstUser;
    protected global::System.Web.UI.WebControls.ListBox lstMonthYear;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblCriteria;
    protected global::System.Web.UI.WebControls.Label lblReport;
}
