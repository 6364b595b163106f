public partial class TopNOutletReport
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblRegion;
    protected global::System.Web.UI.WebControls.DropDownList ddlRegion;
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.Label lblTsm;
    protected global::System.Web.UI.WebControls.DropDownList ddlTsm;
    protected global::System.Web.UI.WebControls.Label lblCategory;
    protected global::System.Web.UI.WebControls.DropDownList ddlCategory;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.Label lblSelection;
    protected global::System.Web.UI.WebControls.DropDownList ddlSelection;
    protected global::System.Web.UI.WebControls.Label lblTop;
    protected global::System.Web.UI.WebControls.TextBox txtTop;
    protected global::System.Web.UI.WebControls.Label lblFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.Label lblToDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblReportHead;
    protected global::System.Web.UI.WebControls.Label lblCriteria;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
