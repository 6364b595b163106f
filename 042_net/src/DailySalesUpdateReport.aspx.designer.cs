public partial class DailySalesUpdateReport
{
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.ImageButton btnExport;
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblTable;
}
