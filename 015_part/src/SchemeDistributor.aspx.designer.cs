public partial class SchemeDistributor
{
    protected System.Web.UI.WebControls.DropDownList ddlSchemeArea;
    protected System.Web.UI.WebControls.CheckBox chkPScheme;
    protected System.Web.UI.WebControls.DropDownList ddlSchemeDist;
    protected System.Web.UI.WebControls.CheckBox chkSubScheme;
    protected System.Web.UI.WebControls.CheckBox chkConsole;
    protected System.Web.UI.WebControls.CheckBox chkMonthWise;
    protected System.Web.UI.WebControls.Button btnSchemeDist;
    protected System.Web.UI.WebControls.Button ExportToExcel;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.Label Label1;
}
