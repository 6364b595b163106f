public partial class AuditLogReport
{
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.DropDownList ddlUserName;
    protected global::System.Web.UI.WebControls.CheckBox chkIsChild;
    protected global::System.Web.UI.WebControls.CheckBox chkShowAllUsers;
    protected global::System.Web.UI.WebControls.TextBox txtIpAddress;
    protected global::System.Web.UI.WebControls.DropDownList ddlAction;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnDetailLog;
    protected global::System.Web.UI.WebControls.RadioButtonList radioButtonLog;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Text;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSummary;
    protected global::System.Web.UI.WebControls.DataGrid dgShortAuditLog;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow rowNav;
    protected global::Smile.net.DataGridNavigator dgShortLeftNav;
    protected global::Smile.net.DataGridNavigator dgShortCentreNav;
    protected global::Smile.net.DataGridNavigator dgShortRightNav;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgAuditLog;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
