public partial class TertiarySalesReport
{
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Label lblReport;
}
