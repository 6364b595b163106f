public partial class SchemeRate
{
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.WebControls.DropDownList ddlSchemeDist;
    protected global::System.Web.UI.WebControls.Button btnSchemeDist;
    protected global::System.Web.UI.WebControls.Button ExportToExcel;
    protected global::System.Web.UI.WebControls.Label Label1;
}
