public partial class DashBoard
{
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.DataGrid dgControl;
}
