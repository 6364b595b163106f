#pragma warning disable 1591

public partial class GiftDetails {
    protected global::System.Web.UI.WebControls.Label lblTitle;
    protected global::System.Web.UI.WebControls.TextBox txtName;
    protected global::System.Web.UI.WebControls.Button btAdd;
    protected global::System.Web.UI.WebControls.Button btDelete;
    protected global::System.Web.UI.WebControls.Button btCancel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
}
