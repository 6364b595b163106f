public partial class DashboardNewUI
{
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
}
