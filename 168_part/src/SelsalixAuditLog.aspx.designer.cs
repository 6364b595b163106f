public partial class SelsalixAuditLog
{
    protected global::System.Web.UI.ScriptManager Scriptmanager2;
    protected global::System.Web.UI.WebControls.Label lblSalesman;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected global::System.Web.UI.WebControls.Label lblOperation;
    protected global::System.Web.UI.WebControls.DropDownList ddlActivity;
    protected global::System.Web.UI.WebControls.Label lblDate;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.Label lblToDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected global::System.Web.UI.WebControls.Label lblActivityVia;
    protected global::System.Web.UI.WebControls.DropDownList ddlActivityVia;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btNewSearch;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.DropDownList cmbFormat;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.DataGrid dgReport;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div_dgReport;
    protected global::System.Web.UI.WebControls.Label lbl_newFormat;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div_NewFormat;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
