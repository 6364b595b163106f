public partial class AdminPasswordReset
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label lblSuccessMessage;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.DropDownList cmbAccessFor;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.DropDownList ddlUsers;
    protected System.Web.UI.WebControls.RadioButtonList RadioButtonListOption;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Button btnReset;
}
