public partial class ProductivityDashboard
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Label lblDate;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.Label lblOutletType;
    protected global::System.Web.UI.WebControls.DropDownList ddlOutletType;
    protected global::System.Web.UI.WebControls.Label lblContracted;
    protected global::System.Web.UI.WebControls.CheckBox chkContract;
    protected global::System.Web.UI.WebControls.Label lblCDOS;
    protected global::System.Web.UI.WebControls.DropDownList ddlCDOS;
    protected global::System.Web.UI.WebControls.Label lblOnOff;
    protected global::System.Web.UI.WebControls.DropDownList ddlOnOff;
    protected global::System.Web.UI.WebControls.Button btnSchemeDist;
    protected global::System.Web.UI.WebControls.Button ExportToExcel;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblReport;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
