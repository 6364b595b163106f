public partial class FocusBrandReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.GridView gvFocusBrands;
}
