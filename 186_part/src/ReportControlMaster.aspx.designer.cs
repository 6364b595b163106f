public partial class ReportControlMasterPage
{
    protected global::System.Web.UI.WebControls.TextBox txtControlName;
    protected global::System.Web.UI.WebControls.DropDownList cmbControl;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox1;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label lblMessage;
}
