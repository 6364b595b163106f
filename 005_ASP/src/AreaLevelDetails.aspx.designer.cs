public partial class AreaLevelDetails
{
    protected global::System.Web.UI.WebControls.Label lblName;
    protected global::System.Web.UI.WebControls.TextBox txtLevelName;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected global::System.Web.UI.WebControls.TextBox txtSeqNo;
    protected global::System.Web.UI.WebControls.Button btnAddNew;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
