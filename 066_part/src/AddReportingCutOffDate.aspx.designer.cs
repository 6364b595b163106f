public partial class AddReportingCutOffDate
{
    protected global::UserControl_RedirectToLogin ucId;
    protected global::System.Web.UI.ScriptManager Scriptmanager2;
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.TextBox lblCutOffDt;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.CheckBox chkAll;
    protected global::System.Web.UI.WebControls.ListBox lbDistributor;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
