public partial class Report1
{
    protected System.Web.UI.WebControls.Label lblDate;
    protected System.Web.UI.WebControls.TextBox txtDate;
    protected System.Web.UI.WebControls.HyperLink linkFromDate;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblDistillery;
    protected System.Web.UI.WebControls.DropDownList ddlDistillery;
    protected System.Web.UI.WebControls.Label lblMonth;
    protected System.Web.UI.WebControls.TextBox txtMonth;
    protected System.Web.UI.WebControls.Label lblYear;
    protected System.Web.UI.WebControls.TextBox txtYear;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgReport;
}
