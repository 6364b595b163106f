public partial class DashboardDistributorGroupWiseReport
{
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.ListBox lstDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.DropDownList ddlUnit;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.HiddenField DashboardDistributorGroupWiseReportId;
    protected System.Web.UI.WebControls.GridView GridView1;
}
