public partial class SchemeRevert
{
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.Button btnGetSPR;
    protected global::System.Web.UI.WebControls.DropDownList ddlSPR;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.CheckBox chkAll;
    protected global::System.Web.UI.WebControls.DataGrid grdControl;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
}
