public partial class UserItemClassification
{
    protected global::System.Web.UI.WebControls.HiddenField hfID;
    protected global::System.Web.UI.WebControls.DropDownList ddlUsers;
    protected global::System.Web.UI.WebControls.DropDownList ddlClassification;
    protected global::System.Web.UI.WebControls.Label lblClassificationValue;
    protected global::System.Web.UI.WebControls.DropDownList ddlClassificationValue;
    protected global::System.Web.UI.WebControls.Button btSave;
    protected global::System.Web.UI.WebControls.Button btDelete;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
