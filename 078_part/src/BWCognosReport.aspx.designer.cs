public partial class BWCognosReport
{
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.Label lblReport;
    protected System.Web.UI.WebControls.Button ExportToExcel;
}
