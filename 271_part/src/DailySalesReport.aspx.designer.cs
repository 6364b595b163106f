public partial class DailySalesReport
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label lblArea;
    protected System.Web.UI.WebControls.DropDownList ddlArea;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.Button btnExport;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
