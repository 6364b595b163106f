public partial class ContractDetails
{
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.DropDownList ddlAllocationFor;
    protected global::System.Web.UI.WebControls.TextBox txtUser;
    protected global::AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected global::System.Web.UI.WebControls.HiddenField hdfUserId;
    protected global::System.Web.UI.WebControls.DropDownList ddlAssetType;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.FileUpload fuImageUpload;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
