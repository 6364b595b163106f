public partial class UnAuthorizedLoginAttempt
{
    protected global::System.Web.UI.WebControls.Label lblSelectUser;
    protected global::System.Web.UI.WebControls.DropDownList ddlLoginUser;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.DropDownList cmbFormat;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgReport;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
