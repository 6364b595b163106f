public partial class SchemeClosureReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.Label lblDivision;

    protected global::System.Web.UI.WebControls.DropDownList ddlDivision;

    protected global::System.Web.UI.WebControls.TextBox txtFromDt;

    protected global::System.Web.UI.WebControls.TextBox txtToDt;

    protected global::System.Web.UI.WebControls.DropDownList ddlActive;

    protected global::System.Web.UI.WebControls.CheckBox chkAllRegion;

    protected global::System.Web.UI.WebControls.CheckBoxList chkRegion;

    protected global::System.Web.UI.WebControls.CheckBox chkAllState;

    protected global::System.Web.UI.WebControls.CheckBoxList chkState;

    protected global::System.Web.UI.WebControls.CheckBox chkAllScheme;

    protected global::System.Web.UI.WebControls.CheckBoxList chkScheme;

    protected global::System.Web.UI.WebControls.Label lblDistributor;

    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;

    protected global::System.Web.UI.WebControls.CheckBox chkAllInvoice;

    protected global::System.Web.UI.WebControls.Label lblError;

    protected global::System.Web.UI.WebControls.Button btnGo;

    protected global::System.Web.UI.WebControls.Button btnReset;

    protected global::System.Web.UI.WebControls.Button btnExport;

    protected global::Smile.net.DataGridNavigator dgLeftNav;

    protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;

    protected global::Smile.net.DataGridNavigator dgCenterNav;

    protected global::Smile.net.DataGridNavigator dgRightNav;
}
