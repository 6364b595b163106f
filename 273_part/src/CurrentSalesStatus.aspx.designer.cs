public partial class CurrentSalesStatus
{
    protected global::System.Web.UI.WebControls.Label lblExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.Button btnGenrate;
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblReport;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
