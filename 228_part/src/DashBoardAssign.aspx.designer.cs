public partial class DashBoardAssign
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.CheckBoxList chkDashboard;
    protected System.Web.UI.WebControls.Label lblError;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
}
