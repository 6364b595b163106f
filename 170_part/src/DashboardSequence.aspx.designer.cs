#pragma warning disable 1591

public partial class DashboardSequence {
    protected global::System.Web.UI.WebControls.ListBox lbDashboardSequence;
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    protected global::System.Web.UI.WebControls.Button btnUpdateDisp;
    protected global::System.Web.UI.WebControls.Button btAdd;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
