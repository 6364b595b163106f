public partial class _DSRLaunch
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.MultiView MultiView1;
    protected global::System.Web.UI.WebControls.View View1;
    protected global::System.Web.UI.WebControls.TextBox txtSysDate;
    protected global::System.Web.UI.WebControls.Label lblUserName;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblOplan;
    protected global::System.Web.UI.WebControls.TextBox txtOutletPlan;
    protected global::System.Web.UI.WebControls.Label lblOActual;
    protected global::System.Web.UI.WebControls.TextBox txtOutletActual;
    protected global::System.Web.UI.WebControls.DataGrid dgDSRLaunch;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.View View2;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.WebControls.Button btnClose;
}
