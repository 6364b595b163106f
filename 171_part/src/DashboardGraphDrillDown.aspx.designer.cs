public partial class DashboardGraphDrillDown
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.ListBox lstMonth;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.DropDownList ddlUOM;
    protected System.Web.UI.WebControls.Button btnCreatePieChart;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divAreaLevel;
}
