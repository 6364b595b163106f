public partial class AddNew
{
    protected global::System.Web.UI.WebControls.Label lblTitle;
    protected global::System.Web.UI.WebControls.Label lblName;
    protected global::System.Web.UI.WebControls.TextBox txtName;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected global::System.Web.UI.WebControls.Label lblAlias;
    protected global::System.Web.UI.WebControls.TextBox txtAlias;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected global::System.Web.UI.WebControls.Label lblErpCode;
    protected global::System.Web.UI.WebControls.TextBox txtErpCode;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.CheckBox chkIsDefault;
    protected global::System.Web.UI.WebControls.Button btAdd;
    protected global::System.Web.UI.WebControls.Button btDelete;
    protected global::System.Web.UI.WebControls.Button btCancel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
