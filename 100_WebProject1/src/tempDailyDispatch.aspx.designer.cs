public partial class TempDailyDispatch
{
    protected global::System.Web.UI.WebControls.Label Label6;
    protected global::System.Web.UI.WebControls.TextBox txtDate;
    protected global::System.Web.UI.WebControls.Label lblDateDisp;
    protected global::System.Web.UI.WebControls.Button btnDisplay;
    protected global::System.Web.UI.WebControls.Button btnText;
    protected global::System.Web.UI.WebControls.Button Button2;
    protected global::System.Web.UI.WebControls.DataGrid dgAttendance;
}
