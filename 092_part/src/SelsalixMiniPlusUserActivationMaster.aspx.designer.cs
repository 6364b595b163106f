public partial class SelsalixMiniPlusUserActivationMaster
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.ListBox lstUser;
    protected global::System.Web.UI.WebControls.DropDownList ddlUserSelectionType;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.DataGrid grdControl;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
}
