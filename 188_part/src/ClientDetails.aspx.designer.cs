public partial class ClientDetails
{
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.TextBox txtClientName;
    protected System.Web.UI.WebControls.TextBox txtClientAlias;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
}
