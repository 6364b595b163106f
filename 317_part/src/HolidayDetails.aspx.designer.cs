public partial class HolidayDetails
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label lblFromDt;
    protected System.Web.UI.WebControls.TextBox txtRemarks;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.Label errLabel;
    protected System.Web.UI.WebControls.ListBox lbNodes;
}
