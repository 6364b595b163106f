public partial class DistributorOrder
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributorId;
    protected System.Web.UI.WebControls.Label lblFromDate;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnAddNeww;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
