public partial class DivisionSelection
{
    protected System.Web.UI.WebControls.DropDownList ddlItemType;
    protected System.Web.UI.WebControls.Button btnLogin;
    protected System.Web.UI.WebControls.Button btnCancel;
}
